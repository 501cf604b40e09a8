/*
 * Plain data holders: each fragment config has a type, name, general URL and a list of compose
 * entries with their own image URLs. The reward info carries money, jewel and a DropInfo.
 */
using System.Collections.Generic;
using UnityEngine;

public class S_FragmentConfigCompose
{
    public int id;
    public string bigUrl;
    public string smallUrl;
}

public class S_FragmentConfig
{
    public int type;
    public string name;
    public string generalUrl;
    public List<S_FragmentConfigCompose> compose;
}

public class S_FragmentRewardInfo
{
    public int uid;
    public long money;
    public long jewel;
    public DropInfo lootInfo;
}
