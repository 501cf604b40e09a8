public class S_TableConfig
{
    public int minMulti;
    public int maxMulti;
}
