/*
 * Declares Boss as a Creature subclass that adds no members of its own.
 */
using System;
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class Boss : Creature
{
}
