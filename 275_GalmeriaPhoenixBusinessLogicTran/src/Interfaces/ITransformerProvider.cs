using System.Collections.Generic;

namespace Galmeria.Phoenix.BusinessLogic.TransferSettingsEngine.Interfaces
{
    /// <summary>
    /// The transformers the transfer settings configuration documents name.
    /// </summary>
    public interface ITransformerProvider
    {
        IList<ITransformer> GetImplicitlyCalledTransformersByScope(TransformerScope scope, string[] configurationFileNames);

        IList<ITransformer> GetAllTransformers(string[] configurationFileNames);
    }
}
