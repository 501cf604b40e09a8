/*
 * Turns a reward into flying icons. Jewels are capped at 20 icons, gold gets one icon, and each
 * item entry gets one icon. Drop scatters the icons inside an area sized by their count around the
 * source point. It then starts one coroutine per icon: pop-in scale, a move out to its scatter
 * spot, a wait, a stagger, a flight to the target, and destruction. All scatter spots are chosen
 * before any animation starts, so the farthest distance is known when the stagger is worked out.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
public class DropManager : MonoBehaviour {
	const float MoveOutTime = 0.3f;
	const float StayTime = 0.5f;
	const float DelayTime = 0.5f;
	const float ItemSize = 100f;
	const float MoveInSpeed = 800f;
	/// <summary>
	/// Filling positionDic first and animating afterwards is needed because each icon's stagger
	/// divides by maxDistance.
	/// </summary>
	public void Drop(DropInfo info,Vector2 pos,Vector2 targetPos){
		Vector2 TotleSize = GetTotleSize (info);
		Dictionary<GameObject,Vector2> positionDic = new Dictionary<GameObject, Vector2> ();
		float maxDistance = 0;
		//Jewel
		int jewelCount = GetJewelCount (info.jewel);
		for (int i = 0; i < jewelCount; i++) {

			GameObject res = ResourcesManager.LoadDropitemPrefab(DropTypeEnum.Diamond);
			if(res == null){
				continue;
			}
			var dropObj = UnityEngine.Object.Instantiate(res, pos,Quaternion.identity) as GameObject;
			// The dictionary is keyed by the new instance, so each icon gets exactly one scatter
			// spot.
			positionDic[dropObj] = GetPos(pos,TotleSize);
			if(maxDistance < Vector2.Distance(positionDic[dropObj],targetPos)){
				maxDistance = Vector2.Distance(positionDic[dropObj],targetPos);
			}

		}

		//Gold
		if (info.gold != 0) {
			GameObject res = ResourcesManager.LoadDropitemPrefab(DropTypeEnum.Gold);
			// Gold is created far off at x = 10000. Its start point is then set by MoveOut's
			// setFrom(pos) when the animation begins.
			var dropObj = UnityEngine.Object.Instantiate(res, new Vector3(10000,0,0),Quaternion.identity) as GameObject;
			positionDic[dropObj] = GetPos(pos,TotleSize);
			if(maxDistance < Vector2.Distance(positionDic[dropObj],targetPos)){
				maxDistance = Vector2.Distance(positionDic[dropObj],targetPos);
			}
		}

		if (info.items != null) {
			foreach(var item in info.items) {
				GameObject res = null;
				// An id with a fragment image URL uses the shared fragment prefab. Any other id is
				// cast directly to a DropTypeEnum prefab.
				if(Utility.GetFragmentSmallImageURL(item.id) != null){
					res = ResourcesManager.LoadDropitemPrefab(DropTypeEnum.Fragment);
				}
				else{
					res = ResourcesManager.LoadDropitemPrefab((DropTypeEnum)item.id);
				}
				if(res == null){
					continue;
				}

				var dropObj = UnityEngine.Object.Instantiate(res, pos,Quaternion.identity) as GameObject;
				positionDic[dropObj] = GetPos(pos,TotleSize);
				if(maxDistance < Vector2.Distance(positionDic[dropObj],targetPos)){
					maxDistance = Vector2.Distance(positionDic[dropObj],targetPos);
				}

			}
		}
		foreach (var item in positionDic) {

			var dropObj = item.Key;
			var dropPos = item.Value;
			// The stagger grows with distance to the target. With maxDistance 400, an icon 200
			// away waits an extra 0.25 s and the farthest waits the full 0.5 s.
			float curTime = Vector2.Distance(dropPos,targetPos)/maxDistance*StayTime;
			StartCoroutine(ApplyAnimation(dropObj,pos,dropPos,targetPos,curTime));
		}


	}

	/// <summary>
	/// 取得堆在一起后的形状大小
	/// </summary>
	Vector2 GetTotleSize(DropInfo info){
		float size = 0;
		float count = 0;
		count += GetJewelCount (info.jewel);
		if (info.gold != 0) {
			count += 1;
		}
		if (info.items != null) {
			foreach(var i in info.items){
				count += i.count;
			}
		}
		// Each icon is given half of an ItemSize square. For 8 icons, 8 × 100 × 100 × 0.5 = 40000,
		// so the height is 200 and the width is 200 × camera aspect.
		size = count * ItemSize * ItemSize * 0.5f;
		return new Vector2(Mathf.Sqrt(size)*Camera.main.aspect,Mathf.Sqrt(size));
	}

	/// <summary>
	/// 减少钻的数量，用最少的资源反馈客户。
	/// </summary>
	/// <returns>The jewel count.</returns>
	/// <param name="count">Count.</param>
	int GetJewelCount(int count){
		// Large jewel rewards show at most 20 icons. For example, 35 becomes 20, and smaller
		// counts pass through unchanged.
		return count > 20 ? 20 : count;
	}

	float ScreenMaxY{ get{ return Camera.main.orthographicSize;}}
	float ScreenMinY{ get{ return -ScreenMaxY;}}
	float ScreenMaxX{ get{ return Camera.main.orthographicSize* Camera.main.aspect ;}}
	float ScreenMinX{ get{ return -ScreenMaxX;}}

	Vector2 GetPos(Vector2 pos,Vector2 size){
		// Picks a random point within half the area on each axis.
		float posX = pos.x + UnityEngine.Random.Range(-1f, 1f) * size.x / 2;
		float posY = pos.y + UnityEngine.Random.Range(-1f, 1f) * size.y / 2;
		// A point past an edge is pulled back onto that edge. The clamp then moves it half an item
		// inward. With orthographicSize 360, a y of 400 goes to 360 and then to 310.
		if (posX > ScreenMaxX) {
			posX -= Mathf.Abs(ScreenMaxX - posX);
		}
		if (posX < ScreenMinX) {
			posX += Mathf.Abs(ScreenMinX - posX);
		}
		if (posY > ScreenMaxY) {
			posY -= Mathf.Abs(ScreenMaxY - posY);
		}
		if (posY < ScreenMinY) {
			posY += Mathf.Abs(ScreenMinY - posY);
		}
		//clamp
		posX = Mathf.Clamp(posX,ScreenMinX + ItemSize/2,ScreenMaxX - ItemSize/2);
		posY = Mathf.Clamp(posY,ScreenMinY + ItemSize/2,ScreenMaxY - ItemSize/2);
		return new Vector2(posX,posY);
	}
	public IEnumerator ApplyAnimation (GameObject moveGameObject, Vector3 from, Vector3 to,Vector3 target,float delay) 
	{
		// ScaleOut is not awaited, so scaling and the move out play together.
		ScaleOut (moveGameObject);
		yield return StartCoroutine( MoveOut (moveGameObject,from,to));
		yield return new WaitForSeconds (StayTime);
		yield return new WaitForSeconds (delay);
		yield return StartCoroutine (MoveIn (moveGameObject,target));
		Destroy (moveGameObject);
	}

	void ScaleOut(GameObject moveGameObject){
		var startScale = moveGameObject.transform.localScale.x;
		// Scales uniformly from 0 up to the prefab's original x scale over 0.45 s. easeOutBack
		// briefly overshoots that scale.
		LeanTween.value (moveGameObject, (float v) => {
			moveGameObject.transform.localScale = new Vector3 (v, v, v);
		}, 0, startScale, MoveOutTime*1.5f).setEase (LeanTweenType.easeOutBack);
	}

	IEnumerator MoveOut(GameObject moveGameObject,Vector3 from,Vector3 to){
		LeanTween.move (moveGameObject,to,MoveOutTime).setFrom(from).setEase (LeanTweenType.easeOutBack);
		yield return new WaitForSeconds (MoveOutTime);
	}

	IEnumerator MoveIn(GameObject moveGameObject,Vector3 target){
		// Flight time is distance over MoveInSpeed, so 400 units takes 0.5 s.
		float time = Vector2.Distance (moveGameObject.transform.position, target) / MoveInSpeed;
		LeanTween.move (moveGameObject, target, time).setEase (LeanTweenType.easeOutQuart);
		yield return new WaitForSeconds (time);
	}
}
