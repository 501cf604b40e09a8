/*
 * Flies a lamp from a start point to a server-given target. After a pause it spawns a fog effect
 * there, destroys itself and plays the lamp sound.
 */
using UnityEngine;

public class Lamp : MonoBehaviour
{
    public GameObject FogPrefab;
    private const float ThrowSpeed = 500.0f; //像素移动速度
    private const float TotleTime = 2.0f;//2秒总时间

    public void Move(Vector3 from,Vector2 to)
    {
       
        // The target arrives in server coordinates. It is mapped to client screen space, then to
        // world space for this seat, before the distance is measured.
        var clientTo =(Vector3)ScreenCalibration.CalibratPosServer2Client(to);

        
        clientTo = SelfSeatCalibration.Instance.CalibratePosition2World(clientTo);



        var moveDistance = Vector3.Distance(from, clientTo);
        var moveTime = moveDistance / ThrowSpeed;
        // The pause fills whatever is left of the 2-second total. For example, a 500-unit throw
        // takes 1 s and then waits 1 s.
        var stayTime = TotleTime - moveTime;

       LeanTween
            .move(gameObject,clientTo, moveTime).setFrom(from)
            .onComplete = () => 
            {
                LeanTween.delayedCall(this.gameObject, stayTime, () =>
                        {
                            Instantiate(FogPrefab, clientTo, Quaternion.identity);
                            Destroy(gameObject);

                            SoundControler.Instance.PlaySound(SoundTypeEnum.Lamp);
                        }
                   );
            };
    }

   
}
