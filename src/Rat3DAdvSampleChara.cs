/*
 * Moves this object over the ground plane with the arrow keys, relative to the main camera. It
 * resets the camera's follow script when enabled and ignores input while a message plays.
 */
using UnityEngine;
using RAT;

public class Rat3DAdvSampleChara : MonoBehaviour
{
    void OnEnable()
    {
        // カメラ取得
        RatTpsCamera ratCamera = Camera.main.GetComponent<RatTpsCamera>();
        if (ratCamera != null)
        {
            ratCamera.Reset(1.0f);
        }
    }

    void FixedUpdate()
    {
        // メッセージ再生中なら操作できないようにする
        if (RatAppManager.IsPlaying())
        {
            return;
        }

        // Inside FixedUpdate, Time.deltaTime gives the fixed step, so speed works out to 5 units
        // per second.
        float speed = 5.0f * Time.deltaTime;

        Vector3 pos = Vector3.zero;
        Vector3 moveZ = Camera.main.transform.forward;
        // Zeroing y before normalizing keeps movement level when the camera is tilted. Opposite
        // keys cancel out, and diagonals move about 1.41 times faster.
        moveZ.y = 0;
        moveZ.Normalize();
        Vector3 moveX = Camera.main.transform.right;
        moveX.y = 0;
        moveX.Normalize();

        if (Input.GetKey(KeyCode.UpArrow))
        {
            pos += moveZ * speed;
        }

        if (Input.GetKey(KeyCode.LeftArrow))
        {
            pos -= moveX * speed;
        }

        if (Input.GetKey(KeyCode.RightArrow))
        {
            pos += moveX * speed;
        }

        if (Input.GetKey(KeyCode.DownArrow))
        {
            pos -= moveZ * speed;
        }

        if (pos != Vector3.zero)
        {
            transform.position += pos;
        }
    }
}
