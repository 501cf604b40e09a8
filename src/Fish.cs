/*
 * Moves a pooled fish along a track of points. Progress is distance travelled (MoveSpeed × time,
 * in points) divided by the point count, and the position and angle are interpolated between
 * neighbouring points. Update first refreshes the Hurt and Frozen flags. CheckNeedUpdate then
 * decides whether to advance and keeps _preUpdateTime current while the fish is held, so held time
 * is not counted afterwards. Setting ActionConfig resets every per-fish field before a pooled
 * instance is reused. At the end of the track, or off screen late in its path, the fish is
 * returned to FishFactory.
 */
using UnityEngine;
using System.Linq;
using System;
using System.Collections.Generic;

public class Fish :MonoBehaviour
{

	#region StaticFiled
	
	protected const float FishHurtLifeTime = 0.2f;
	protected const float FishDieLifeTime = 1f;
	protected const float StruggleSpeedMulti = 10f;
	protected const float DyingRotateOffset = 120f;
	protected static readonly Vector2 ShadowOffset = new Vector2(0.4f,0.4f);
	protected static Dictionary<int, int>FishOrderDic = new Dictionary<int, int>();
	private const float CompletePercent = 0.99f;
	private const float OutOfScreenCheckPercent = 0.7f;
	private const float ReStartLength = 1e-6f;
	#endregion
	#region Filed
	[HideInInspector]
	protected S_Frozen _frozen;
	/// <summary>
	/// Stores the elapsed time at the moment a non-1 speed multiplier was set, and 0 when it is
	/// reset to 1.
	/// </summary>
	protected  float ElapseTimeBeforeChangeSpeed;
	protected float _speedMulti = 1;
	public FishActionConfig _actionConfig;
	protected FishStatusEnum _FishStatus;
	protected  List<MovePoint> _movePoints;
	protected FishConfig _fishConfig;
	protected float _hurtTime;
	protected bool _Pause;
	#endregion
	#region SpecialFiled

	private float _preAngle;
	/// <summary>
	/// Real-time stamp of the last advance or hold. Null means the fish has not advanced since its
	/// last reset.
	/// </summary>
	private float? _preUpdateTime;
	/// <summary>
	/// Track distance covered so far, in points. While it is non-zero, movement accumulates from
	/// real time instead of server time.
	/// </summary>
	protected float _preLength;
	private GameObject _lockingTarget;
	private bool _isLockingTargetVisiable;

	#endregion

	#region 性感的属性
	public bool Pause{
		get{ 
			return _Pause;
		}
		set{
			_Pause = value;
		}
	}

	public bool IsLockingTargetVisiable{
		get{
			return _isLockingTargetVisiable;
		}
		// Setting true creates the lock marker as a child of the fish only once. Setting false
		// destroys it.
		set{
			_isLockingTargetVisiable = value;
			if(value)
			{
				if(_lockingTarget == null)
				{
					_lockingTarget = UnityEngine.Object.Instantiate(ResourcesManager.TargetPrefab);
					if(_lockingTarget != null)
					{
						_lockingTarget.transform.SetParent(transform, false);
					}
				}
			}
			else if(_lockingTarget != null)
			{
				Destroy(_lockingTarget);
				_lockingTarget = null;
			}
		}
	}

	protected bool _hasBeenKilled ;
	public int FishID;
	#endregion
	#region 万恶的Dispose
	/// <summary>
	/// Returns the pooled fish to a blank state. Clearing IsLockingTargetVisiable also destroys any
	/// lock marker left from the fish's previous use.
	/// </summary>
	private void Dispose()
	{
		_frozen = null;
		_speedMulti = 1;
		ElapseTimeBeforeChangeSpeed = 0;
		_actionConfig = null;
		_movePoints = null;
		_fishConfig = null;
		_hurtTime = 0;
		_Pause = false;
		_preAngle = 0;
		_preUpdateTime = null;
		_preLength = 0;
		IsLockingTargetVisiable = false;
        _hasBeenKilled = false;
	}
	#endregion

	#region 性感的属性
	protected virtual void InitFish()
	{
		IsLockingTargetVisiable = false;
	}

	public FishActionConfig ActionConfig{
		get{
			return _actionConfig;
		}
		// Order matters: Dispose first, then the new config, then InitFish. This way the cached
		// track and fish config are rebuilt from the new value.
		set{
			Dispose();
			_actionConfig = value;
			InitFish();
			FishID = value.ID;
		}
	}

	protected List<MovePoint> movePoints{
		get{
			if(_movePoints == null && ActionConfig != null)
			{
				TrackConfig track = ConfigManager.GetTrackConfig(ActionConfig.TraceID);
				if(track != null)
				{
					// X values are offset and then rescaled for the current screen. With x 1,
					// offset 0.5, aspect 2 and StandAspectRatio 1.5, x becomes 1.5 × 2 / 1.5 = 2.
					var points = track.MovePoints.Select(p => new MovePoint{
						Position = new Vector2((p.x + ActionConfig.Offset.x) * Camera.main.aspect / ConfigManager.GameConfig.StandAspectRatio, p.y + ActionConfig.Offset.y),
						Angle = p.Angle
					});
					_movePoints = new List<MovePoint>(points);
				}
			}
			return _movePoints;
		}
	}

	public bool IsDying{
		get{
			return (FishStatus & FishStatusEnum.Dying) == FishStatusEnum.Dying;
		}
	}

	public bool IsDie{
		get{
			return (FishStatus & FishStatusEnum.Die) == FishStatusEnum.Die;
		}
	}

	public FishConfig FishConfig{
		get{
			if(_fishConfig == null)
			{
				_fishConfig = ConfigManager.GetFishConfig(ActionConfig.ClientFishType);
			}
			return _fishConfig;
		}
	}

	public float SpeedMulti{
		get{
			return _speedMulti;
		}
		set{
			// Once the fish is Leaving, the multiplier is locked. This is why AccelerateLeave sets
			// the speed before it sets the status.
			if(FishStatus != FishStatusEnum.Leaving)
			{
				_speedMulti = value;
				ElapseTimeBeforeChangeSpeed = value == 1 ? 0 : ElapseTime;
			}
		}
	}

	public virtual FishStatusEnum FishStatus{
		get{
			return _FishStatus;
		}
		set{
			_FishStatus = value;
		}
	}
	#endregion
	
	#region Unity interface
	
	private void Start()
	{
		FishStatus = FishStatusEnum.Normal;
	}
	
	#endregion
	#region  Magic code
	private void CheckFishStatus()
	{
		// Hurt stays set while _hurtTime counts down by frame time, and it is cleared once the
		// time runs out.
		if(_hurtTime > 0)
		{
			FishStatus |= FishStatusEnum.Hurt;
			_hurtTime -= Time.deltaTime;
		}
		else
		{
			FishStatus &= ~ FishStatusEnum.Hurt;
		}
		if (_frozen != null) {
			// The freeze ends when server time passes its endTime.
			if(TimeStampManager.Now > _frozen.endTime)
			{
				_frozen = null;
				FishStatus &= ~ FishStatusEnum.Forzen;
			}
			else
			{
				FishStatus |= FishStatusEnum.Forzen;
			}
		}
	}

	#endregion
	#region Code provide from other scripts
	
	/// <summary>
	/// Fores the update.
	/// </summary>
	public void ForeUpdate()
	{
		Update();
	}
	#endregion
	#region 麻痹的Unity

	private void Update()	{
		CheckFishStatus();

		if(CheckNeedUpdate())
		{
			ProcessShadow();
			ProcessPerFrame();
		}
	
	}

	/// <summary>
	/// Every held case (freeze, dying or dead, pause, already spawned within the start window)
	/// stamps _preUpdateTime with the current time. The real-time movement in ProcessPerFrame then
	/// starts from the moment of release.
	/// </summary>
	private bool CheckNeedUpdate()
	{
		bool needUpdate = true;
		if(movePoints == null)
		{
			needUpdate = false;
		}
		if(ActionConfig == null)
		{
			needUpdate = false;
		}
		if(_frozen != null)
		{
			needUpdate = false;
			_preUpdateTime = Time.realtimeSinceStartup;
		}
		if((_FishStatus & FishStatusEnum.Dying) == FishStatusEnum.Dying || (_FishStatus & FishStatusEnum.Die)== FishStatusEnum.Die )
		{
			needUpdate = false;
			_preUpdateTime = Time.realtimeSinceStartup;
		}
		if(Pause)
		{
			needUpdate = false;
			_preUpdateTime = Time.realtimeSinceStartup;
		}

		// Inside the window between StartDuration and EndDuration after BeginTime + Delay, a fish
		// that has not been spawned yet jumps ahead to the distance it would have reached at
		// StartDuration. For 2000 ms at MoveSpeed 3, that distance is 6 points.
		if(ActionConfig != null && ActionConfig.StartDuration != 0 && ActionConfig.EndDuration != 0)
		{
			if(TimeStampManager.Now > ActionConfig.BeginTime + ActionConfig.Delay + ActionConfig.StartDuration && TimeStampManager.Now< ActionConfig.BeginTime + ActionConfig.Delay + ActionConfig.EndDuration)
			{
				if(ActionConfig.HasBeenSpwan)
				{
					needUpdate = false;
					_preUpdateTime = Time.realtimeSinceStartup;
				}
				else
				{
					_preLength = ActionConfig.StartDuration/1000f *  ActionConfig.MoveSpeed;
					_preUpdateTime = Time.realtimeSinceStartup;
				}
			}
		}

		if(needUpdate)
		{
			ActionConfig.HasBeenSpwan = true;
		}
		return needUpdate;
	}

	protected virtual void ProcessShadow()
	{

	}

	private void ProcessPerFrame()
	{
		float elapseLength = 0;
		float per =0; 
		// Once _preLength is set, distance grows by real time × MoveSpeed × SpeedMulti. Before
		// that, it is read from server elapsed time.
		if(_preLength != 0 && _preUpdateTime != null)
		{
			var elapseRealTime = Time.realtimeSinceStartup - _preUpdateTime.Value;
			var elapseLengthCur = elapseRealTime * ActionConfig.MoveSpeed * SpeedMulti;

			elapseLength = _preLength +elapseLengthCur;
		}
		else
		{
			elapseLength = ElapseTime * ActionConfig.MoveSpeed;
		}

		// With 200 track points and 50 points travelled, per is 0.25.
		per = Mathf.Clamp01 (elapseLength / movePoints.Count);

		if (per >= CompletePercent) {
            // A boss fish in a private room loops instead of despawning. The tiny non-zero
            // ReStartLength keeps the real-time path active, because 0 would fall back to server
            // time, which is already past the end.
            if (GameControler.Instance.IsPrivateRoom && FishConfig.Type == ConfigManager.GameConfig.BossFishType)
            {
                _preUpdateTime = Time.realtimeSinceStartup;
                _preLength = ReStartLength;
            }
            else
            {
                DeSpwan();
            }
			return;
		}

		var moveInfo = Fish.GetMovePoint (per, movePoints);
		if(Vector3.Distance(moveInfo.Position,transform.position) > 1)
		{
			//防止上一帧时间很长
			transform.localPosition = moveInfo.Position;
		}
		// The rotation is reapplied only when the angle changes by more than 0.1 degrees.
		if (Mathf.Abs (_preAngle - moveInfo.Angle) > 0.1f) {
			SetRotation (moveInfo.Angle);
		}
		// The off-screen check only runs after 70% of the path, so fish entering from outside the
		// screen are not removed at once.
		if (per > OutOfScreenCheckPercent) {
			CheckFishOutOfScreen();
		}

		_preUpdateTime = Time.realtimeSinceStartup;
		_preLength = elapseLength;
	}

	protected virtual void SetRotation(float angle)
	{
		if(SelfSeatCalibration.Instance.NeedFlipSeat)
		{
			// On a flipped seat, the rotation is turned by 180 degrees.
			angle+=180;
		}
		Utility.SetRotation(transform, angle);
		_preAngle = angle;
	}

	void CheckFishOutOfScreen ()
	{
		// Uses half of the larger fish dimension as a circle radius for the screen test.
		bool insideScreen = ColliderDetection.IsCircleIntersectRectangle (transform.position.x, transform.position.y, this.FishConfig.FishSize.x > this.FishConfig.FishSize.y ? this.FishConfig.FishSize.x / 2 : this.FishConfig.FishSize.y / 2);
		if (!insideScreen)
			DeSpwan ();
	}

	#endregion
	#region 性感的属性
	private float ElapseTime{
		get{
			// Server timestamps are in milliseconds, and this converts them to seconds since
			// BeginTime + Delay.
			return (TimeStampManager.Now - ActionConfig.BeginTime - ActionConfig.Delay)/1000f;
		}
	}
	#endregion
	#region 绝大多数为静态的方法
	/// <summary>
	/// With percent 0.25 and 10 points, exactIndex is 2.5, so the result is halfway between points
	/// 2 and 3. At or past the last point, that point is returned as is.
	/// </summary>
	private static MovePoint GetMovePoint(float percent,List<MovePoint> movePoints){

		float per;
		float exactIndex = percent * movePoints.Count;
		int index = (int) exactIndex;
		per = exactIndex - index;
		if (index >= movePoints.Count)
			index = movePoints.Count-1;
		
		MovePoint anglePoint = new MovePoint ();
		if (index < movePoints.Count - 1) {
			
			MovePoint p0 = movePoints [index];
			MovePoint p1 = movePoints [index + 1];
			anglePoint.Position = Vector2.Lerp (p0.Position, p1.Position, per);
			anglePoint.Angle = Mathf.LerpAngle (p0.Angle, p1.Angle, per);

		} else {
			anglePoint = movePoints [index];

		}
		
		return anglePoint;
	}

	#endregion
	#region Methods
	public void BeAttcked()
	{
		// Hurt is shown only when effects are enabled and the fish is not dying or dead.
		if (Setting.IsFXOpen) 
		{
			if (!IsDying && !IsDie) 
			{
				FishStatus |= FishStatusEnum.Hurt;
				_hurtTime = FishHurtLifeTime;
			}
		}
	}

    /// <summary>
    /// Assigning the status replaces all other flags with Dying. Die follows after FishDieLifeTime
    /// (1 s).
    /// </summary>
    public void Go2Die()
    {
		FishStatus = FishStatusEnum.Dying;
		LeanTween.delayedCall(this.gameObject, FishDieLifeTime, delegate()
        {
        FishStatus  = FishStatusEnum.Die;
			});


    }

	public void Freeze(S_Frozen frozen)
	{
		_frozen = frozen;
	}

	public static Vector3 GetPosition(int fishType,int pathID,float speed,long createTime)
	{
		TrackConfig path = ConfigManager.GetTrackConfig (pathID);
		float time = (TimeStampManager.Now - createTime) / 1000.0f;
		// Gives the track point at the current distance, rounded down and clamped to the last
		// index. At 2.5 s and speed 4, it returns point 10.
		float moveDis = Mathf.Clamp(time * speed, 0, path.MovePoints.Count - 1);
		int idx = (int)Math.Floor((double)moveDis);
		return new Vector3(path.MovePoints[idx].x, path.MovePoints[idx].y, 0);
	}

	public void GetSortOrder(out int renderOrder, out int shadowOrder)
	{
		// Each fish type gets two adjacent sorting orders, with the shadow one below the body.
		// Type 3 gives shadow 6 and body 7.
		shadowOrder = ActionConfig.ClientFishType *2;
		renderOrder = shadowOrder + 1;
	}

	public virtual void AccelerateLeave()
	{
		SpeedMulti = ConfigManager.GameConfig.ChangeSceenSpeenMultii;
		FishStatus = FishStatusEnum.Leaving;
	}
	protected virtual void DeSpwan()
	{
		FishFactory.Instance.DeSpwan(transform);
    }

	protected void PlayLastWord()
	{
	     if (FishConfig.LastWords != null && FishConfig.LastWords.Count > 0)
        {
            // Picks a random entry. Values 1 to 5 play matching sounds, and other values play
            // nothing.
            int index = UnityEngine.Random.Range(0, FishConfig.LastWords.Count);
            int lastWord = FishConfig.LastWords[index];
            switch (lastWord)
            {
                case 1:
                    SoundControler.Instance.PlaySound(SoundTypeEnum.L1);
                    break;
                case 2:
                    SoundControler.Instance.PlaySound(SoundTypeEnum.L2);
                    break;
                case 3:
                    SoundControler.Instance.PlaySound(SoundTypeEnum.L3);
                    break;
                case 4:
                    SoundControler.Instance.PlaySound(SoundTypeEnum.L4);
                    break;
                case 5:
                    SoundControler.Instance.PlaySound(SoundTypeEnum.L5);
                    break;
                default:
                    break;
            }
        }
	}

    #region BoundsFish
    /// <summary>
    /// Puts the fish's sprites on the FX layer and parents the fish at the centre of the effect's
    /// fish_jiaodu child, so it moves with the effect. After 1 s it is moved back under FishFactory
    /// at its old position, and its scale and layer are restored.
    /// </summary>
    protected void BounsFishDie()
    {
        foreach (var sp in VisualTreeHelper.FindChildren<SpriteRenderer>(transform))
        {
            sp.sortingLayerName = "FX";
        }
        var animation = FXFactory.Instance.Spwan(FXFactory.FXTypeEnum.BounsFishDie);
        Vector3 fishPos = transform.position;
        animation.transform.position = fishPos;
        var angleNode = VisualTreeHelper.FindChild(animation, "fish_jiaodu");
       transform.SetParent (angleNode, false);

        transform.localPosition = Vector3.zero;

        LeanTween.delayedCall(1f, delegate 
        {        
 	        transform.SetParent(FishFactory.Instance.transform, true);
            transform.localScale = Vector3.one;
            transform.position = fishPos;
            FXFactory.Instance.DeSpwan(animation);
            foreach (var sp in VisualTreeHelper.FindChildren<SpriteRenderer>(transform))
            {
                sp.sortingLayerName = "Fish";
            }
        });

    }


    #endregion
    #endregion
    #region  Enumeration
    /// <summary>
    /// These are bit flags. Hurt and Forzen are added to or removed from the current status, while
    /// Go2Die and AccelerateLeave overwrite it.
    /// </summary>
    [Flags]
    public enum FishStatusEnum{
		Normal = 1,
		Hurt = 2,
		Forzen = 4,
		Dying = 8,
		Die = 16,
		Leaving = 32
	}

	protected enum DyingWayEnum{
		FadeOut = 0,
		Struggle = 1,
		Reward = 2
	}

	#endregion
}
