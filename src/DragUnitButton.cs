/*
 * Lets the player drag a unit that is already placed to a new spot inside the sortie drop area. It
 * uses the same show, follow and restore steps as the sortie card. Awake finds the drop area by
 * name under UiLayer, and the unit's stats go to the StatusView as soon as a drag begins.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class DragUnitButton : MonoBehaviour,IBeginDragHandler, IDragHandler, IEndDragHandler
{
    // ドラッグのオブジェクト
    public GameObject dragObject;
    // ドラッグ入れ込むオブジェクト
    GameObject unitImage;
    // ドロップ入れ込むオブジェクト
    GameObject dropArea;
    // ドロップ入れ込むオブジェクトUI
    GameObject uiArea;
    // ステータス表示
    private GameObject staView;
    private StatusView scriptStaView;
    // 初期の配置
    Vector3 basePosition = Vector3.zero;
    
    // スクリプトがアクティブになる前にAwake呼ばれる
    void Awake()
    {
        uiArea = GameObject.Find("UiLayer");
        dropArea = uiArea.transform.Find("SortieDropArea").gameObject;
        basePosition = dragObject.transform.position;
        unitImage = transform.Find( "Image/Maker" ).gameObject;
        staView = GameObject.Find( "StatusView" );
        scriptStaView = staView.GetComponent<StatusView>();
    }

     // ドラッグ開始時の処理
    public void OnBeginDrag( PointerEventData data )
    {
        // Shows the NormalUnit component on this same object, so the unit must carry one.
        scriptStaView.SetUnit( GetComponent<NormalUnit>() );
        unitImage.SetActive(true);
        dragObject.transform.position = data.position;
        dropArea.SetActive(true);
    }
    // ドラック中の処理
    public void OnDrag( PointerEventData data )
    {
        dragObject.transform.position = data.position;
    }
    // ドラッグ終了時の処理
    public void OnEndDrag( PointerEventData data )
    {
        unitImage.SetActive( false );
        // Only the marker object returns to its start; the unit itself moves only on a valid drop.
        dragObject.transform.position = basePosition;
        dropArea.SetActive(false );

        Vector2 screen_pos = RectTransformUtility.WorldToScreenPoint( null, data.position );
        if ( RectTransformUtility.RectangleContainsScreenPoint( dropArea.GetComponent<RectTransform>(), screen_pos ) == true )
        {
            // A drop inside the area moves the unit to the pointer; a drop elsewhere leaves it
            // where it was.
            this.transform.position = data.position;
        }
    }
}
