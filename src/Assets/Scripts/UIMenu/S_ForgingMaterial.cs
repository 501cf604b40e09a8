public class S_ForgingMaterial
{
    public int need;
    public int hold;
}
