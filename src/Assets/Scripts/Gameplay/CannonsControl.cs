/*
 * Keeps the cannons of the four table seats in a list indexed by server chair ID. A cannon is
 * created from a prefab when a role sits down and destroyed when the chair is left.
 * InitCannonAfterEnterTable must run first: it decides whether the view is flipped, seats every
 * role already at the table and then sets Me. The JSON sit-down handler does nothing until Me
 * exists. Info boards and waiting placeholders are indexed by the client seat from
 * SelfSeatCalibration. The other handlers parse chair events and update the matching cannon's
 * gold, energy or type.
 */
using UnityEngine;
using Newtonsoft.Json;
using System.Collections.Generic;
using SimpleJson;


public class CannonsControl {
    /// <summary>
    /// Four slots, one per server chair ID 0 to 3; an empty seat holds null.
    /// </summary>
    List<Cannon>      Cannons;
    public Cannon     Me { get; set; }
    GameObject        _cannonPrefab;
    List<GameObject>  _waitingForJoins;
    List<InfoBoard>   _infoBoards;
    Transform         _cannonContainer;

    public CannonsControl(GameObject cannonPrefab, List<GameObject> waitingForJoins, List<InfoBoard> infoBoards, Transform cannonContainer) {
        Cannons = new List<Cannon>() {null, null, null, null};
        _cannonPrefab = cannonPrefab;
        _waitingForJoins = waitingForJoins;
        _infoBoards = infoBoards;
        _cannonContainer = cannonContainer;
    }

    public void InitCannonAfterEnterTable(S_RoomCache roomInfo) {
        // Players in chairs 2 or 3 sit on the opposite side, so the fish container is rotated 180
        // degrees for them.
        SelfSeatCalibration.Instance.NeedFlipSeat = roomInfo.chairId == 2 || roomInfo.chairId == 3;
        if (SelfSeatCalibration.Instance.NeedFlipSeat) {
            Utility.SetRotation (FishFactory.Instance.transform, 180);
        }

        if (roomInfo.table.role != null){
            foreach (S_Role role in roomInfo.table.role) {
                onSitDownChair(role);
            }
        }
        // Set after seating so that Me is the cannon just created for the own chair; it stays null
        // if the table's roles did not include that chair.
        Me = Cannons[roomInfo.chairId];
    }

    public void onSitDownChair(JsonObject json) {
        // Sit-down events that arrive before InitCannonAfterEnterTable has set Me are dropped.
        if (Me != null) {
            S_Role role = Newtonsoft.Json.JsonConvert.DeserializeObject<S_Role>(json["role"].ToString());
            onSitDownChair(role);
        }
    }

    public void onSitDownChair(S_Role role) {
        // A chair that already has a cannon is left as it is, so repeated sit-down messages create
        // nothing.
        if (Cannons[role.chairId] == null) {
            GameObject cannonGo = GameObject.Instantiate(_cannonPrefab, ScreenCalibration.CalibratCannonPosition(role.chairId), Quaternion.identity) as GameObject;
            Cannons[role.chairId] = cannonGo.GetComponent<Cannon>();
            // The board and placeholder lists use client seat order, so the server chair is mapped
            // through GetClientChairID.
            cannonGo.GetComponent<Cannon>().InitCannon(role, _infoBoards[SelfSeatCalibration.Instance.GetClientChairID(role.chairId)]);
            _waitingForJoins[SelfSeatCalibration.Instance.GetClientChairID(role.chairId)].gameObject.SetActive(false);
            cannonGo.transform.SetParent(_cannonContainer, true);
        }
    }

    public void onLeaveUpChair(JsonObject json) {
        int chairId = System.Convert.ToInt32(json["chairId"].ToString());
        Cannon cannon = Cannons[chairId];
        if (cannon != null) {
            GameObject.Destroy(cannon.gameObject);
            _waitingForJoins[SelfSeatCalibration.Instance.GetClientChairID(chairId)].gameObject.SetActive(true);
        }
    }

    public Cannon GetCannonByChairID(int chairID) {
        // Chair IDs outside 0 to 3 return null instead of throwing.
        if (this.Cannons != null && CheckChairIDValide (chairID)) {
            return Cannons[chairID];
        }
        return null;
    }

    public Cannon GetCannonByUID(int uid) {
        foreach (Cannon cannon in Cannons) {
            if (cannon != null && cannon.RoleConfig.uid == uid) {
                return cannon;
            }
        }
        return null;
    }

    public void onBrokenSafe(JsonObject json){
        long coin = System.Convert.ToInt32(json["reward"].ToString());
        int chairId = System.Convert.ToInt32(json["chairId"].ToString());
        if (Cannons[chairId] != null) {
            Cannons[chairId].Gold += coin;
            // Only the own cannon plays the bankruptcy reward and has its energy reset; other
            // seats just get the gold added.
            if (chairId == Me.ChairID) {

                Cannons[chairId].BankruptcyReward (coin);
                Cannons[chairId].ResetCannonEnergy ();
            }
        }
    }

    public bool IsChairBelongToMe(int chairID) {
        if (Me != null && CheckChairIDValide (chairID) && Me.ChairID == chairID) {
            return true;
        }
        return false;
    }

    public Vector3 GetCannonPosition(int chairID) {
        Cannon cannon = GetCannonByChairID (chairID);
        Vector3 pos = Vector3.zero;
        // An empty or invalid chair yields Vector3.zero.
        if (cannon != null) {
            pos = cannon.transform.position;
        }
        return pos;
    }

    #region private
    bool CheckChairIDValide(int chairID) {
        if (chairID < 0 || chairID > 3) {
            return false;
        }
        return true;
    }
    #endregion


    public void onChairChangeCannon(JsonObject json){
        int cannonType = System.Convert.ToInt32(json["cannonType"].ToString());
        int energyCannon = System.Convert.ToInt32(json["energyCannon"].ToString());
        int chairId = System.Convert.ToInt32(json["chairId"].ToString());

        Cannon cannon = GetCannonByChairID (chairId);

        // Unity's object truth test treats both null and destroyed cannons as missing.
        if(cannon){
            cannon.CannonType = cannonType;
            cannon.CurrentEnergyCannon = energyCannon;
            cannon.DisplaySwitchAnimation();
        }
    }
}
