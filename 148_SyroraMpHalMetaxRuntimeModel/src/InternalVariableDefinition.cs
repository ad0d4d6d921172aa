namespace Syrora.MpHal.MetaxRuntimeModel 
{ 
    using Converter;
    using System;

    /// <summary>Internal variable definition.</summary>
	internal interface IVariableDefinition
	{
		/// <summary>Gets the name.</summary>
		/// <value>The name.</value>
		string Name { get; }
		/// <summary>Gets the path.</summary>
		/// <value>The path.</value>
		string Path { get; }

		/// <summary>Gets the parent.</summary>
		/// <value>The parent.</value>
		Node Parent { get; }
		/// <summary>Gets the identifier.</summary>
		/// <value>The identifier.</value>
		int Id { get; }
		/// <summary>Gets the prototype.</summary>
		/// <value>The prototype.</value>
		IVariableDefinition Prototype { get; }
		/// <summary>Gets the kind.</summary>
		/// <value>The kind.</value>
		string Kind { get; }
		/// <summary>Gets the extent.</summary>
		/// <value>The extent.</value>
		int Extent { get; }
		/// <summary>Gets the dimensions.</summary>
		/// <value>The dimensions.</value>
		int[] Dimensions { get; }
		/// <summary>Gets the distances.</summary>
		/// <value>The distances.</value>
		int[] Distances { get; }
		/// <summary>Gets the extents.</summary>
		/// <value>The extents.</value>
		int[] Extents { get; }
		/// <summary>Gets or sets the content.</summary>
		/// <value>The content.</value>
		ContentType Content { get; set; }

		/// <summary>Gets or sets the type of the memory.</summary>
		/// <value>The type of the memory.</value>
		MemoryTypes MemoryTypes { get; set; }
		/// <summary>Gets the total number of.</summary>
		/// <value>The total count.</value>
		int TotalCount { get; }

		/// <summary>Gets the row count.</summary>
		/// <value>The row count.</value>
		int RowCount { get; }

		/// <summary>Gets the column count.</summary>
		/// <value>The column count.</value>
		int ColumnCount { get; }

		/// <summary>Gets the address.</summary>
		/// <value>The address.</value>
		int Address { get; }

		/// <summary>Gets the wo.</summary>
		/// <value>The wo.</value>
		int Wo { get; }
		/// <summary>Gets the type of the format.</summary>
		/// <value>The type of the format.</value>
		Primitive Primitive { get; }

		/// <summary>Gets the storage.</summary>
		/// <value>The storage.</value>
		Storage Storage { get; }

		/// <summary>Gets the access.</summary>
		/// <value>The access.</value>
		Access Access { get; }

		/// <summary>Gets the converter.</summary>
        /// <value>The converter.</value>
        VariableConverter Converter { get; }

        /// <summary>Gets a value indicating whether this <see cref="IVariableDefinition"/> is volatile.</summary>
        /// <value><c>true</c> if volatile; otherwise, <c>false</c>.</value>
		bool Volatile { get; }
		/// <summary>Gets or sets the type of the variable.</summary>
		/// <value>The type of the variable.</value>
		VariableTypes VariableType { get; set; }
		/// <summary>Gets or sets the scope.</summary>
		/// <value>The scope.</value>
		ScopeTypes Scope { get; set; }

		/// <summary>Gets the locator.</summary>
		/// <param name="entry">The entry.</param>
		/// <param name="activate">if set to <c>true</c> [activate].</param>
		/// <returns></returns>
		Locator GetLocator(string entry = null, bool activate = false);
	}
	/// <summary>
	/// Interface definition for values factory (<see cref="IVariableValueContainer"/>)
    /// </summary>
    internal interface IVariableValueIdFactory
    {
        /// <summary>
        /// Creates new value identifier
        /// </summary>
        /// <returns></returns>
        int CreateNewValueId();
    }
    /// <summary>
    /// Stores nullable values per variable definition or numeric id; a null element marks a value
    /// that is not set. The dimensions argument gives the shape that the indexes address.
    /// </summary>
    internal interface IVariableValueStorageCollection
    {
        /// <summary>
        /// Sets one element, chosen by indexes within the given dimensions.
        /// </summary>
        void SetStorageValue(IVariableDefinition definition, double? value, int[] dimensions, int[] indexes); 
        /// <summary>
        /// Replaces all values stored under a numeric id in one call.
        /// </summary>
        void SetStorageValues(int id, double?[] values, int[] dimensions);
        void SetStorageValues(IVariableDefinition definition, double?[] values, int[] dimensions);
        /// <summary>
        /// Returns false when nothing is stored, so callers can tell a missing entry apart from a
        /// stored null value.
        /// </summary>
        bool TryGetStorageValue(IVariableDefinition definition, out double? value, int[] indexes);
        bool TryGetStorageValues(IVariableDefinition definition, out double?[] values);
        bool TryGetStorageValues(int id, out double?[] values);
        void Remove(IVariableDefinition definition, int[] indexes);
        /// <summary>
        /// Removes a single flat index under a numeric id, not a multi-dimensional index path.
        /// </summary>
        void RemoveAtIndex(int id, int index);
        double? GetValue(IVariableDefinition definition, int[] indexes);
        /// <summary>
        /// Changes when the stored values change, so cached views can compare fingerprints instead
        /// of contents.
        /// </summary>
        uint Fingerprint { get; }
    }
}
