/*
 * Holds a System.Type paired with a message string, both publicly writable.
 */
using System;

public sealed class BuyerType
{
    public Type type;
    public string buyMessage;

    public BuyerType(Type type, string buyMessage)
    {
        this.type = type;
        this.buyMessage = buyMessage;
    }
}
