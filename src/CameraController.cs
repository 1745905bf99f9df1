/*
 * Keeps the camera at a fixed offset from the player object found by name, following through a
 * separate target object and fixing the camera's x to the offset alone. On start it tweens from
 * the Exit object to the player, and while that intro runs LateUpdate does nothing. Afterwards it
 * lerps the target toward the player, or snaps to it in simple mode. The lerp runs faster when the
 * avatar is Idle or Finish, and in smooth mode the offset stretches when the player moves quickly.
 */
using UnityEngine;
using DG.Tweening;

public class CameraController : MonoBehaviour
{
    public float flow_speed = 0.01f;
    
    public enum cameraFollowTypes { simple, directionSmooth }
    public cameraFollowTypes cameraType = cameraFollowTypes.directionSmooth;

    Transform vehicleTransform;
    Vector3 delta;
    AvatarController player;
    public GameObject flow_target;
    Vector3 exit;
    Vector3 lastPlayerPosition;
    public bool isInIntro = false;
    
    void Awake()
    {
        GameObject playerObject = GameObject.Find("Player");
        vehicleTransform = playerObject.transform;
        player = playerObject.GetComponent<AvatarController>();
        // Offset kept for the whole session; every camera position is the target plus this offset.
        delta = transform.position - vehicleTransform.position;
        lastPlayerPosition = vehicleTransform.position;
        
        if (flow_target == null)
        {
            // Created only if none was assigned in the inspector.
            flow_target = new GameObject(); 
        }
        flow_target.name = "Camera Target";
        flow_target.transform.position = vehicleTransform.position;
        
        animateIn();
    }
    
    void animateIn()
    {
        isInIntro = true;
        GameObject exit = GameObject.Find("Exit");
        if (exit == null)
        {
            isInIntro = false;
            return; 
        }
        transform.position = exit.transform.position +delta;
        // The duration is 0.2 seconds per unit of distance, so an exit 50 units away gives a
        // 10-second intro.
        transform.DOMove(vehicleTransform.position + delta, Vector3.Distance(exit.transform.position, vehicleTransform.position) * 0.2f).OnComplete(() =>
        {
            isInIntro = false;
        }).SetEase(Ease.OutCubic);
    }
    
    void LateUpdate()
    {
        if (isInIntro)
        {
            return; 
        }
        // While the avatar is idle or finished, the target catches up five times faster and the
        // offset is not stretched.
        if (player.publicCurrentState == AvatarStates.Finish || player.publicCurrentState == AvatarStates.Idle)
        {
            flow_target.transform.position = Vector3.Lerp(flow_target.transform.position,  vehicleTransform.position, flow_speed * 5 * Time.deltaTime);
            // x is fixed at 0, so only delta sets the camera's horizontal position.
            transform.position = new Vector3(0, flow_target.transform.position.y, flow_target.transform.position.z) + delta;
            return;
        }
        
        Vector3 dir = vehicleTransform.position - lastPlayerPosition;
        lastPlayerPosition = vehicleTransform.position;
        
        Vector3 dirNorm = dir.normalized;
        dirNorm = new Vector3(0,dirNorm.y,dirNorm.z);
        
        // Ranges from 1 to 2. A 20-unit move in one frame gives 400 / 1000 = 0.4, so the offset
        // grows by 40 percent.
        float multMod = Mathf.Clamp01(dir.sqrMagnitude / 1000) + 1;
        
        switch(cameraType)
        {
            case cameraFollowTypes.simple:
                
                flow_target.transform.position = vehicleTransform.position;
                transform.position = new Vector3(0, flow_target.transform.position.y, flow_target.transform.position.z)  + delta;
                
            break;
            case cameraFollowTypes.directionSmooth:

                // The fraction of the gap closed each frame is flow_speed times the frame time.
                flow_target.transform.position = Vector3.Lerp(flow_target.transform.position,  vehicleTransform.position, flow_speed * Time.deltaTime);
                transform.position = new Vector3(0, flow_target.transform.position.y, flow_target.transform.position.z) + delta * multMod;
                
            break;
        }

    }
}
