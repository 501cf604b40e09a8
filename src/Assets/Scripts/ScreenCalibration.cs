/*
 * Converts cannon angles, bullet speed and x positions between the screen's actual aspect ratio
 * (Camera.main.aspect) and the configured StandAspectRatio. Chair IDs 0 and 1 use the Down layout
 * and other IDs use Up. Angles are first clamped to the half-plane the cannon faces, then mapped
 * by scaling their tangent by the aspect ratio. Each Client2Server method scales by
 * StandAspectRatio/aspect and its Server2Client pair by the inverse, so the two undo each other.
 * CalibratBulletSpeed builds on the angle conversion.
 */
using UnityEngine;

public class ScreenCalibration : MonoBehaviour
{
    public static float CalibratAngleClent2Server(float angle, int charID)
    {
        CannonLayoutEnum layout;
        if (charID == 0 || charID == 1)
        {
            layout = CannonLayoutEnum.Down;
        }
        else
        {
            layout = CannonLayoutEnum.Up;
        }
        // Down cannons keep angles strictly between -90 and 90, Up cannons between 90 and 180 or
        // between -180 and -90. Inputs at or beyond a bound return that bound without scaling.
        if (layout == CannonLayoutEnum.Down)
        {
            if (angle >= 90.0f)
            {
                return 90.0f;
            }
            else if (angle <= -90)
            {
                return -90;
            }
        }
        else
        {
            if (angle > 0)
            {
                if (angle <= 90)
                {
                    return 90;
                }
                else if (angle >= 180)
                {
                    return 180;
                }
            }
            else
            {
                if (angle <= -180)
                {
                    return -180;
                }
                else if (angle >= -90)
                {
                    return -90;
                }
            }
        }

        if (layout == CannonLayoutEnum.Down)
        {
            // With StandAspectRatio 16/9 and a 4/3 camera, 45 degrees becomes atan(1 × 1.333) ≈
            // 53.13 degrees.
            return Mathf.Atan(Mathf.Tan(angle * Mathf.Deg2Rad) * ConfigManager.GameConfig.StandAspectRatio / Camera.main.aspect) * Mathf.Rad2Deg;
        }
        else
        {
            if (angle > 0)
            {
                // Up angles are mirrored about 180 before scaling and mirrored back afterwards:
                // 135 becomes 45, then 53.13, then 126.87.
                return 180 - Mathf.Atan(Mathf.Tan((180 - angle) * Mathf.Deg2Rad) * ConfigManager.GameConfig.StandAspectRatio / Camera.main.aspect) * Mathf.Rad2Deg;
            }
            else
            {
                return -180 - Mathf.Atan(Mathf.Tan((-180 - angle) * Mathf.Deg2Rad) * ConfigManager.GameConfig.StandAspectRatio / Camera.main.aspect) * Mathf.Rad2Deg;
            }
        }
    }

    public static float CalibratAngleServer2Client(float angle, int charID)
    {
        CannonLayoutEnum layout;
        if (charID == 0 || charID == 1)
        {
            layout = CannonLayoutEnum.Down;
        }
        else
        {
            layout = CannonLayoutEnum.Up;
        }

        // Up angles above 180 are wrapped into the negative range first, so 200 becomes -160.
        if (layout == CannonLayoutEnum.Up && angle > 180)
        {
            angle = -180 + (angle - 180);
        }

        if (layout == CannonLayoutEnum.Down)
        {
            if (angle >= 90)
            {
                return 90;
            }
            else if (angle <= -90)
            {
                return -90;
            }
        }
        else
        {
            if (angle > 0)
            {
                if (angle <= 90)
                {
                    return 90;
                }
                else if (angle >= 180)
                {
                    return 180;
                }
            }
            else
            {
                if (angle <= -180)
                {
                    return -180;
                }
                else if (angle >= -90)
                {
                    return -90;
                }
            }
        }

        if (layout == CannonLayoutEnum.Down)
        {
            // This is the inverse of the Client2Server scaling: 53.13 degrees with the same ratios
            // maps back to 45.
            return Mathf.Atan(Mathf.Tan(angle * Mathf.Deg2Rad) * Camera.main.aspect / ConfigManager.GameConfig.StandAspectRatio) * Mathf.Rad2Deg;
        }
        else
        {
            if (angle > 0)
            {
                return 180 - Mathf.Atan(Mathf.Tan((180 - angle) * Mathf.Deg2Rad) * Camera.main.aspect / ConfigManager.GameConfig.StandAspectRatio) * Mathf.Rad2Deg;
            }
            else
            {
                return -180 - Mathf.Atan(Mathf.Tan((-180 - angle) * Mathf.Deg2Rad) * Camera.main.aspect / ConfigManager.GameConfig.StandAspectRatio) * Mathf.Rad2Deg;
            }
        }

    }

    public static float CalibratBulletSpeed(float clientAngle, int chairID)
    {
        // The layout comes from the seat calibration, and the chair ID is converted to a client
        // chair ID before the angle conversion.
        CannonLayoutEnum layout = SelfSeatCalibration.Instance.GetCannonLayoutByID(chairID);                             
        float aspect = Camera.main.aspect;
        float angleOrigin = clientAngle;
        float angleTarget = CalibratAngleClent2Server(angleOrigin, SelfSeatCalibration.Instance.GetClientChairID(chairID));

        // For Up cannons, both angles are folded into -90..90 by mirroring about ±180, so their
        // sines compare in the same way as for Down cannons.
        if (layout == CannonLayoutEnum.Up)
        {
            if (angleOrigin >= 90 && angleOrigin <= 180)
            {
                angleOrigin = 180 - angleOrigin;
            }
            else if (angleOrigin <= -90 && angleOrigin >= -180)
            {
                angleOrigin = -180 - angleOrigin;
            }

            if (angleTarget >= 90 && angleTarget <= 180)
            {
                angleTarget = 180 - angleTarget;
            }
            else if (angleTarget <= -90 && angleTarget >= -180)
            {
                angleTarget = -180 - angleTarget;
            }
        }

        // For a Down cannon at 45 degrees converted to 53.13 (16/9 against 4/3): fold = 0.7071 /
        // 0.8 × 1.333 ≈ 1.18, so the speed is about 0.85 × BulletSpeed.
        float fold = Mathf.Sin(angleOrigin * Mathf.Deg2Rad) / Mathf.Sin(angleTarget * Mathf.Deg2Rad) * (ConfigManager.GameConfig.StandAspectRatio / aspect);
        float speed = ConfigManager.GameConfig.BulletSpeed / fold;
        // At 0 degrees the converted angle is also 0 and both sines are 0, so 0/0 gives NaN and
        // the configured speed is used unchanged.
        return float.IsNaN(speed) ? ConfigManager.GameConfig.BulletSpeed : speed;
    }
	public static Vector2 CalibratCannonPosition(int chairID)
	{
		// Only x is scaled, by aspect/StandAspectRatio; y keeps the seat's configured value.
		float x=SelfSeatCalibration.Instance.GetCannonPosition(chairID).x*Camera.main.aspect / ConfigManager.GameConfig.StandAspectRatio;
		float y=SelfSeatCalibration.Instance.GetCannonPosition(chairID).y;
		return new Vector2 (x,y);
	}
	public static Vector2 CalibratToolBarScale()
	{
		// Uniform scale of aspect/StandAspectRatio; for example, a 4/3 screen against 16/9 gives
		// 0.75 on both axes.
		float scale = Camera.main.aspect / ConfigManager.GameConfig.StandAspectRatio;
		return new Vector2 (scale, scale);
}
	public static Vector2 CalibratPosClient2Server(Vector2 pos)
	{
		// A client x of 3 on a 4/3 screen against 16/9 becomes 4; y is unchanged.
		float targetPos = pos.x * (ConfigManager.GameConfig.StandAspectRatio / Camera.main.aspect);
		return new Vector2 (targetPos, pos.y);
	}

	public static Vector2 CalibratPosServer2Client(Vector2 pos)
	{
		float targetPos = pos.x * (Camera.main.aspect / ConfigManager.GameConfig.StandAspectRatio);
		return new Vector2 (targetPos, pos.y);
	}

}
