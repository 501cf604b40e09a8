/*
 * Plain data holder for one activity configuration entry, with no behaviour of its own.
 */
using UnityEngine;

public class S_ActivityConfigItem
{
    public int id;
    public int activated;
    public string bigUrl;
    public string smallUrl;
    public string endTime;
    public string jumpUrl;
}
