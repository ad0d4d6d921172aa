namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
    /// <summary>
    /// The trimmer characters (units of a trimmer path) by name, as their paths carry them
    /// (written from 179's MuteMicrophoneModule, its only caller; 174's TinnitusSupport writes the unit "Tinnitus").
    /// </summary>
    public enum ApiTrimmerCharacterTypes
    {
        Tinnitus
    }

    /// <summary>
    /// The parameters of the tinnitus trimmer character by name (174's TinnitusSupport writes "MuteMicrophone").
    /// </summary>
    public enum ApiTrimmerCharacter1_Tinnitus_Param
    {
        MuteMicrophone
    }
}
