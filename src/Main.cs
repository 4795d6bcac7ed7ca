// The start: builds what the missing scene 0 held and hands it to the engine stand-in's loop.
using UnityEngine;

public static class Program
{
    public static void Main(string[] args)
    {
        PlayerLoop.Run(Build);
    }

    static void Build()
    {
    }
}
