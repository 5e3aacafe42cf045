/*
 * Declares an empty Setting class with only a default constructor.
 */
using UnityEngine;

using Newtonsoft.Json;

public class Setting
{
    public Setting()
    {

    }
}
