using System.Collections.Generic;

public class S_CatchFish
{
    public List<S_CatchFishItem> catchFish;
}
