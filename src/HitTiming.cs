using System;
using System.Collections.Generic;

// When hits land, as fractions of a turn's clock (0 at its start, 1 when it runs out). A turn's n
// mini events share the clock equally: event i starts at i/n and has landed at (i+1)/n.
public static class HitTiming
{
    // How far into a strike clip its contact comes. The clips start at the turn's start and span its
    // clock, so this is also the fraction of the clock.
    public const float STRIKE_CONTACT = 0.5f;

    // Whether an animation is a swing whose contact times its hits.
    public static bool IsStrike(AnimationType animation)
    {
        return animation == AnimationType.ATTACK || animation == AnimationType.CAST;
    }

    // The clock fraction at which the strike state that unit plays makes contact. Every strike clip
    // the units carry makes contact at the same point of its length.
    public static float Contact(BattleUnitManager striker, string strikeState)
    {
        return STRIKE_CONTACT;
    }

    // When the hit of mini event i of n lands: with its striker's contact, but not before its event
    // starts; without, when its event has landed.
    public static float LandsAt(int miniEvent, int miniEventCount, float? contact)
    {
        if (contact.HasValue) return Math.Max(contact.Value, (float)miniEvent / miniEventCount);
        return (miniEvent + 1f) / miniEventCount;
    }

    // When the striker's first hit of the run lands (out: that hit's mini event): when the event
    // carrying it has landed, and no earlier than the contact. Null when the striker has no hit in
    // the run, or the hit is in the run's last event, which the end of the turn reaches anyway.
    public static float? ArrivesAt(List<MiniEvent> miniEvents, int strikerId, BattleSerializable solved, float contact, out int landingAt)
    {
        landingAt = -1;
        for (int i = 0; i < miniEvents.Count && landingAt < 0; i++)
            foreach (List<TierTwoAdjustment> adjustments in miniEvents[i].tierTwoAdjustments.Values)
                if (adjustments.Exists(a => a is DamageAdjustment hit && hit.attackerId == strikerId)) landingAt = i;
        if (landingAt < 0 || landingAt == miniEvents.Count - 1) return null;
        return Math.Max(contact, (landingAt + 1f) / miniEvents.Count);
    }
}
