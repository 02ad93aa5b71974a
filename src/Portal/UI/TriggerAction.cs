/*
 * Each action is a distinct bit, so actions combine with bitwise OR; None is zero.
 */
using System;

namespace Portal.UI;

[Flags]
public enum TriggerAction
{
    None           = 0,
    Highlight      = 1 << 0,
    Notify         = 1 << 1,
    PlaySound      = 1 << 2,
    MarkForReview  = 1 << 3,
}
