/// <summary>
/// String ids (for LC.T) of the book's titles and labels; the texts are in the strings files.
/// </summary>
public static class Term
{
    /// <summary>{0} one of the Directive_*_Title importance names.</summary>
    public const string Directive_Importance_Title = "$9506";
    public const string Directive_Red_Title = "$9507";
    public const string Directive_Orange_Title = "$9508";
    public const string Directive_Yellow_Title = "$9509";
    public const string Rented_Apartments = "$9510";
    public const string Total_Money = "$9511";
    /// <summary>{0} the day and month.</summary>
    public const string N_Day = "$9512";
}
