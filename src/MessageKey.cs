/// <summary>
/// String ids (for LC.T) of the apartment messages; the texts are in the strings files.
/// </summary>
public static class MessageKey
{
    public const string NeedRepair = "$9500";
    public const string NeedRenovation = "$9501";
    /// <summary>{0} tenant name, {1} job, {2} loyalty.</summary>
    public const string ApartmentHero = "$9502";
    /// <summary>{0} the apartment's costs.</summary>
    public const string ApartmentCosts = "$9503";
    public const string BuyRepair = "$9504";
    /// <summary>{0} the repair cost.</summary>
    public const string BuyRepairCost = "$9505";
}
