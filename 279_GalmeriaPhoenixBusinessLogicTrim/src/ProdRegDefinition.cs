namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine;

/// <summary>
/// Defines prod reg definition.
/// </summary>
[DataContract(Namespace = "")]
public sealed class ProdRegDefinition
{
    /// <summary>
    /// Gets or sets the prod reg name.
    /// </summary>
    [DataMember]
    [XmlAttribute(nameof(Name))]
    public string? Name { get; set; }

    /// <summary>
    /// Gets or sets the scope of prod reg assignment.
    /// </summary>
    [DataMember]
    [XmlAttribute(nameof(ProdRegsScope))]
    public ProdRegsScope ProdRegsScope { get; set; }

    /// <summary>
    /// Gets or sets the prod reg unit.
    /// </summary>
    [DataMember]
    [XmlAttribute(nameof(Unit))]
    public string? Unit { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether assignment of prod reg is optional.
    /// </summary>
    [DataMember]
    [XmlAttribute(nameof(Optional))]
    public bool Optional { get; set; }

    /// <summary>
    /// Gets or sets the alternative prod reg names to get the value of the assigned prod reg from.
    /// </summary>
    /// <value>Alternative prod reg names.</value>
    [DataMember]
    [XmlArray(nameof(ProdRegsLocators), IsNullable = true)]
    public string[]? ProdRegsLocators { get; set; }

    /// <summary>
    /// Check if ProdRegsLocators have been defined and the prod reg name and unit isn't defined.
    /// </summary>
    /// <returns>Returns <c>true</c> if this prod reg definition uses locators; otherwise <c>false</c>.</returns>
    public bool UsesProdRegsLocators()
    {
        // Locators are used only when both name and unit are empty and at least one locator is
        // listed.
        return string.IsNullOrEmpty(this.Name) && string.IsNullOrEmpty(this.Unit)
                    && this.ProdRegsLocators is not null && this.ProdRegsLocators.Length > 0;
    }
}
