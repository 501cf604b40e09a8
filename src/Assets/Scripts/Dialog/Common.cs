/*
 * Concrete dialog with no behavior of its own: both hooks are empty.
 */
using System;
using SimpleJson;
using Newtonsoft.Json;
using Object = UnityEngine.Object;
using UnityEngine.UI;
using UnityEngine;

public class CommonDialog : DialogBase
{
    protected override void OnCreate(){}
    protected override void OnDispose(){}
}
