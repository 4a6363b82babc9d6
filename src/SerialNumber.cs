using System;

/// <summary>
/// Numbers that tell one installation of the game from another.
/// </summary>
public class SerialNumber
{
    /// <summary>
    /// A new unique serial number, 32 hex digits.
    /// </summary>
    public static string Generate()
    {
        return Guid.NewGuid().ToString("N").ToUpper();
    }
}
