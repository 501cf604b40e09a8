/// <summary>
/// Three action states in declared order, with Default as value 0.
/// </summary>
public enum ActionStateEnum
{
    Default,
    PreWarm,
    Action
}
