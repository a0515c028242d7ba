/*
 * Serializable holder for three prefix strings, editable in the Inspector.
 */
using UnityEngine;

[System.Serializable]
public class PrefixAnimTierTank {
    public string prefixHP3;
    public string prefixHP2;
    public string prefixHP1;
}
