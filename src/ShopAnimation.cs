/*
 * Lists two shop animation values.
 */
using UnityEngine;

public enum ShopAnimation
{
    SelectChar,
    GetReady
}
