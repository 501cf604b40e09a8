public class S_VIPConfigItem
{
    public DropInfo reward;
}
