/*
 * Holds one entry of a combo box built from an enum: the enum value and the text shown for it.
 */
namespace ezmemo.Model;

/// <summary>
/// An enum value with its display text, the item type of EnumToComboItemsConverter.
/// </summary>
public class ValueDescModel
{
    /// <summary>The enum value.</summary>
    public object Value { get; }

    /// <summary>The text shown for the value.</summary>
    public string Description { get; }

    /// <summary>Pairs a value with its text.</summary>
    public ValueDescModel(object value, string description)
    {
        Value = value;
        Description = description;
    }
}
