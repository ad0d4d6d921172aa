namespace Galmeria.Phoenix.CommonUI.Support.InSituAudiometry
{
  /// <summary>
  /// Defines current state of Isa mechanism per side
  /// </summary>
  public enum CommonViewIsaMode 
  {
    /// <summary>
    /// Isa is Disabled, the only action that can be executed is StartIsa +
    /// </summary>
    Disabled,
    /// <summary>
    /// Isa is active, all actions are possible(Playing isa tone, storing etc.) except StartIsa
    /// </summary>
    Active,
    /// <summary>
    /// Isa is Active but request to Isa is not sent yet. Some actions are not possible until Isa is not running 
    /// </summary>
    ActiveDisabled,
    // 179's in-situ audiometry view model: the normal (no ISA) view, ISA active, ISA active but disabled
    Normal = Disabled,
    Isa = Active,
    IsaModeDisabled = ActiveDisabled
  }
}
