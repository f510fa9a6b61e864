/*
 * Derives from UIConfig without adding or overriding anything, so it behaves as UIConfig does.
 */
using System;
using UnityEngine;

using Root;
using Type = Clock.ClockType;

public class UILocationConfig : UIConfig
{
}
