/*
 * Two plain data holders: a token paired with a user id, and order details whose amount is kept as
 * a string.
 */
using UnityEngine;



public class Message
{
    public string Token;
    public int UserID;
}

public class S_OrderInfo
{
    public string amount;
    public string OutOrderId;
    public string Body;
    public string Subject;
    public string Pnext;
}
