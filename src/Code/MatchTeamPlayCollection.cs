/*
 * Placeholder type, holds no members or behaviour.
 */
using UnityEngine;
using MelriLor.Core;

public class MatchTeamPlayCollection
{
}
