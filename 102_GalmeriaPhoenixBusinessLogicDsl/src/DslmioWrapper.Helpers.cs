namespace Galmeria.Phoenix.BusinessLogic.Dsl
{
	using global::System;

	/// <summary>
	/// The wrapper's conversions between managed tables (row 0 frequencies, further rows values)
	/// and the DSL library's containers, and the mappings of the fitting's names to the library's
	/// enumerations.
	/// </summary>
	public partial class DslmioWrapper
	{
		private static readonly double[] OneThirdOctaveFrequencies = { 200, 250, 315, 400, 500, 630, 800, 1000, 1250, 1600, 2000, 2500, 3150, 4000, 5000, 6300, 8000 };

		/// <summary>
		/// The native library is found next to the wrapper; nothing has to be set up for it.
		/// </summary>
		private static void InitializeDslMioPath()
		{
		}

		private static double[] GetOneThirdOctaveFrequencies()
		{
			return (double[])OneThirdOctaveFrequencies.Clone();
		}

		private static unsafe _dsl_container_t* CreateContainer(double[][] table)
		{
			if (table == null || table.Length == 0)
			{
				return null;
			}

			var columns = table[0].Length;
			_dsl_container_t* container = dsl_container_new(table.Length, columns);
			for (var row = 0; row < table.Length; row++)
			{
				if (table[row].Length != columns)
				{
					dsl_container_delete(container);
					throw new ArgumentException("All rows of a DSL table must have the same length.", nameof(table));
				}

				for (var column = 0; column < columns; column++)
				{
					dsl_container_set(container, row, column, table[row][column]);
				}
			}

			return container;
		}

		private static unsafe _dsl_datacontainer_t* CreateDataContainer(double[][] table, int unit)
		{
			_dsl_container_t* container = CreateContainer(table);
			return container == null ? null : dsl_datacontainer_new(container, unit);
		}

		/// <summary>
		/// An audiogram in the unit its audiometry gives: nHL for ABR thresholds, else HL.
		/// </summary>
		private static unsafe _dsl_datacontainer_t* CreateAudiogram(double[][] audiogram, string audiometryUnit)
		{
			var unit = audiometryUnit != null && audiometryUnit.IndexOf("nHL", StringComparison.OrdinalIgnoreCase) >= 0 ? dsl_nHL_unit() : dsl_HL_unit();
			return CreateDataContainer(audiogram, unit);
		}

		private static unsafe _dsl_channel_array_t* CreateChannelArray(double[] crossoverFrequencies)
		{
			return crossoverFrequencies == null ? null : dsl_channel_array_new(crossoverFrequencies);
		}

		private static unsafe double[][] ToJaggedArray(_dsl_container_t* container)
		{
			if (container == null)
			{
				return null;
			}

			var table = new double[container->rows][];
			for (var row = 0; row < container->rows; row++)
			{
				table[row] = new double[container->columns];
				for (var column = 0; column < container->columns; column++)
				{
					table[row][column] = dsl_container_get(container, row, column);
				}
			}

			return table;
		}

		/// <summary>
		/// The RECD procedure of a coupler configuration: HA1 or HA2 coupler with a foam tip or the
		/// ear mould, as the configuration names them (e.g. "HA2_EarMould").
		/// </summary>
		private static dsl_acoustic_transform_procedures_type_t MapRecdTransformProcedure(string couplerConfiguration)
		{
			if (string.IsNullOrEmpty(couplerConfiguration))
			{
				return dsl_acoustic_transform_procedures_type_t.DSL_IO_PROCEDURE_NOT_APPLICABLE;
			}

			var ha1 = couplerConfiguration.IndexOf("HA1", StringComparison.OrdinalIgnoreCase) >= 0;
			var mould = couplerConfiguration.IndexOf("Mould", StringComparison.OrdinalIgnoreCase) >= 0
				|| couplerConfiguration.IndexOf("Mold", StringComparison.OrdinalIgnoreCase) >= 0;
			if (ha1)
			{
				return mould ? dsl_acoustic_transform_procedures_type_t.DSL_IO_RECD_COUPLER_12_A_D : dsl_acoustic_transform_procedures_type_t.DSL_IO_RECD_COUPLER_12_A_B;
			}

			return mould ? dsl_acoustic_transform_procedures_type_t.DSL_IO_RECD_COUPLER_12_B_D : dsl_acoustic_transform_procedures_type_t.DSL_IO_RECD_COUPLER_12_B_B;
		}

		/// <summary>
		/// The REUG procedure of a free-field angle: 0, 45 or 90 degrees; anything else is the
		/// diffuse field.
		/// </summary>
		private static dsl_acoustic_transform_procedures_type_t MapReugTransformProcedure(string freeFieldAngle)
		{
			switch (freeFieldAngle)
			{
				case "45":
				case "Angle45":
				case "Degrees45":
					return dsl_acoustic_transform_procedures_type_t.DSL_IO_REAG_BTE_FRONT_45;
				case "90":
				case "Angle90":
				case "Degrees90":
					return dsl_acoustic_transform_procedures_type_t.DSL_IO_REAG_BTU_FRONT_90;
				default:
					return dsl_acoustic_transform_procedures_type_t.DSL_IO_REAG_BTU_DIFFUSE_FIELD;
			}
		}

		private static dsl_verification_format_t MapVerificationFormat(string verificationFormat)
		{
			switch (verificationFormat)
			{
				case "REAR":
					return dsl_verification_format_t.DSL_IO_VERIFICATION_REAR;
				case "SPL":
					return dsl_verification_format_t.DSL_IO_VERIFICATION_SPL;
				default:
					return dsl_verification_format_t.DSL_IO_VERIFICATION_80_50_65;
			}
		}
	}
}
