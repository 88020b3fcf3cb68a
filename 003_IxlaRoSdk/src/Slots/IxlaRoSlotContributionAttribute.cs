namespace IxlaRo.Sdk.Slots;

/// <summary>
/// Marks a class as a contribution to a named slot. Contributions are
/// ordered by <see cref="Order"/> (ascending).
/// </summary>
[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
public sealed class IxlaRoSlotContributionAttribute : Attribute
{
    /// <summary>The slot identifier this class contributes to.</summary>
    public string SlotId { get; }

    /// <summary>
    /// Render order within the slot. Lower values render first.
    /// </summary>
    public int Order { get; init; }

    /// <summary>
    /// The slot id is stored exactly as given, with no check for null or blank, so any matching
    /// against it depends on exact text.
    /// </summary>
    public IxlaRoSlotContributionAttribute(string slotId)
    {
        SlotId = slotId;
    }
}
