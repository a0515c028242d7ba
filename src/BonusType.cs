/*
 * Declares the eight bonus kinds as one enum, numbered zero to seven.
 */
using UnityEngine;
public enum BonusType
{
    Life,ProtectCastle,Ship,Clock,Gun,Bomb,ProtectTank,Star
}
