using UnityEngine;

/// <summary>
/// Creates the particle effects kept as prefabs in Resources/Prefabs/Effects.
/// </summary>
public class EffectCreator
{
    /// <summary>
    /// A new instance of the named effect, in the current scene.
    /// </summary>
    public static GameObject CreateEffect(string name)
    {
        GameObject prefab = H.GetResource(name, "Prefabs/Effects") as GameObject;
        if (prefab == null)
        {
            Debug.LogError("EffectCreator.CreateEffect: no effect prefab named " + name + " in Prefabs/Effects");
            return null;
        }
        return Object.Instantiate(prefab);
    }
}
