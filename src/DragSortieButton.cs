/*
 * Lets the player drag a unit card onto a drop area to sortie one unit of the prefab. Awake saves
 * the card's start position, shows the prefab's cost and caches the card image and the StatusView.
 * Starting a drag shows the prefab's stats, the card image and the drop area, and the card then
 * follows the pointer. Releasing puts the card back, hides the image and the area, and sorties the
 * prefab only if the pointer ended inside the drop area.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class DragSortieButton : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    // 生成するユニット
    public Unit unitPrefab;
    // ユニット名コスト表示UI
    public Text costText;
    // ドラッグのオブジェクト
    public GameObject dragObject;
    // ドロップ入れ込むオブジェクト
    public GameObject dropAreaObject;
    // ドラッグ入れ込む素材
    GameObject unitImage;
    // ステータス表示
    private GameObject staView;
    private StatusView scriptStaView;
    // 初期の配置
    Vector3 basePosition = Vector3.zero;
    
    // スクリプトがアクティブになる前にAwake呼ばれる
    void Awake()
    {
        // Saved so OnEndDrag can snap the dragged card back after every drop, inside the area or
        // not.
        basePosition = dragObject.transform.position;
        costText.text = unitPrefab.cost.ToString();
        unitImage = transform.Find( "UnitImage" ).gameObject;
        staView = GameObject.Find( "StatusView" );
        scriptStaView = staView.GetComponent<StatusView>();
    }

    // ドラッグ開始時の処理
    public void OnBeginDrag( PointerEventData data )
    {
        scriptStaView.SetUnit( unitPrefab );
        // The card image and the drop area are visible only while a drag is in progress.
        unitImage.SetActive( true );
        dragObject.transform.position = data.position;
        dropAreaObject.SetActive( true );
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
        dragObject.transform.position = basePosition;
        dropAreaObject.SetActive( false );

        // With a null camera the pointer position is used as a screen point as it is.
        Vector2 screen_pos = RectTransformUtility.WorldToScreenPoint( null, data.position );
        if ( RectTransformUtility.RectangleContainsScreenPoint( dropAreaObject.GetComponent<RectTransform>(), screen_pos ) == true )
        {
            // The player fort decides whether the sortie happens, and it returns the new unit,
            // which is placed at the drop point and selected in the status view.
            Unit spawnedUnit = BattleManager.Get().playerFort.SortieUnit( unitPrefab );
            // コストが足りてないと生成されないから生成された場合はnullチェックをしないと落ちてしまう
            if ( spawnedUnit != null )
            {
                spawnedUnit.transform.position = data.position;
                scriptStaView.SetUnit( spawnedUnit );
                // On the scenes Stage9 to Stage12 the card stays usable for more sorties; on any
                // other scene it hides after its first successful sortie.
                if( SceneManager.GetActiveScene().name == "Stage9" )
                {
                } else if ( SceneManager.GetActiveScene().name == "Stage10" )
                {
                } else if ( SceneManager.GetActiveScene().name == "Stage11" )
                {
                } else if ( SceneManager.GetActiveScene().name == "Stage12" )
                {
                } else
                {
                    gameObject.SetActive( false );
                }
            }

        }
    }
}
