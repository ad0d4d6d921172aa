namespace Galmeria.Phoenix.CommonUI.Core
{
    using System.Collections.Generic;

    /// <summary>
    /// Exposes the active customer resource set; no list of customers is part of this contract.
    /// </summary>
    public interface IUiCustomerManager
    {
        /// <summary>
        /// Gets the current customer.
        /// </summary>
        /// <value>
        /// The current customer.
        /// </value>
        UiResourceInfo CurrentCustomer { get; }

        /// <summary>
        /// Optional method to initialize the infrastructure with a list of file names.
        /// </summary>
        /// <param name="resourceFiles">The resource files.</param>
        void Initialize(IReadOnlyList<string> resourceFiles);
    }
}
