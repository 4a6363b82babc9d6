/*
 * Static create, buy and restore purchase calls, each with an empty body.
 */
using UnityEngine;

public class IOSIAPPluginUtil
{
    public static void PLCreate(string[] productIdentifiers)
    {
    }

    public static void PLBuy(string productIdentifier)
    {
    }

    public static void PLRestoreIAP()
    {
    }
}
