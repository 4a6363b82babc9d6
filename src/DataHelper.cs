/*
 * Declares a plain class whose only member is an empty public constructor.
 */
using UnityEngine;

public class DataHelper {
    
    public DataHelper()
    {

    }
}
