/*
 * Holds editable word lists on a scene object and exposes the most recently woken one through a
 * static instance, which is null until then.
 */
using UnityEngine;
using System.Collections.Generic;

public class RememberWordsSettings : MonoBehaviour
{
    private static RememberWordsSettings __instance = null;
    public List<string> words = new List<string>();
    public List<string> extra_words = new List<string>();
    public static RememberWordsSettings instance { get { return __instance; } }

    void Awake()
    {
        __instance = this;
    }
}
