/*
 * Two plain data holders: an entrance entry with money, vip and lock fields, and a code reply with
 * an error flag and timer.
 */
using UnityEngine;

public class S_CasionEntranceItem
{
    public int id;
    public string name;
    public long money;
    public int vip;
    public bool locked;
    public string msg;
}

public class S_AuthenCodeInfo
{
    public bool error;
    public int code;
    public int timer;
}
