/*
 * Turns a preference layout into grouped UI commands and tracks the edits made through them until
 * they are committed. A layout, either given directly or loaded by group name from the preference
 * manager, yields one command group per element, with one subcommand per option. Values read from
 * the manager are cached in CurrentSettings, and a snapshot of them is kept in InitialSettings.
 * Executing a subcommand writes only to CurrentSettings and recomputes IsDirty. Commit then pushes
 * each value that differs from its snapshot back to the manager.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows.Controls;
// No part holds this namespace: using Galmeria.Phoenix.Application.CommonUI.Core.Common;
using Galmeria.Phoenix.Application.ApplicationCore;
// No part holds this namespace: using Galmeria.Phoenix.CommonUI.Themes;
// No part holds this namespace: using Galmeria.Phoenix.CommonUI.UserInterface;
// No part holds this namespace: using Galmeria.Phoenix.CommonUI.Utility;
// No part holds this namespace: using Galmeria.Phoenix.Core.Commands;
// No part holds this namespace: using Galmeria.Phoenix.Core.Services;
// No part holds this namespace: using Galmeria.Phoenix.Config.Contracts;
// No part holds this namespace: using Galmeria.Phoenix.ServiceLocation;

namespace Galmeria.Phoenix.CommonUI.Preferences
{
	/// <summary>
	/// Base for preference panels; derived panels call one of the Load methods to build
	/// PreferenceCommands, and the host calls Commit or Cancel.
	/// </summary>
	public abstract class PreferencePanelViewModelBase : PhoenixViewModelBase, ICommittable, IRegrettable
	{
		private readonly Lazy<IPreferenceManager> preferenceManager;
		private readonly Lazy<IPreferenceAssemblyRegistry> assemblyRegistry;
		readonly Lazy<IPhoenixStringResolver> phoenixStringResolver;
		
		/// <summary>
		/// Static, so the assembly where a type was last found is shared by every panel instance
		/// and searched before the full registry.
		/// </summary>
		private static Assembly assemblyUsedLastTime;
		
		protected string CommandGroupHeaderKeyFormat { get; set; } = "String.Preferences.{0}.Header.{1}";
		protected string CommandGroupHeaderDescriptionKeyFormat { get; set; } = "String.Preferences.{0}.Header.{1}.Description";
		/// <summary>
		/// Placeholders are {0} category, {1} element id, {2} element instance and {3} option id;
		/// the default format places the option id through {3}.
		/// </summary>
		protected string CommandLabelKeyFormat { get; set; } = "String.Preferences.{0}.Command.{1}.{3}.Label";

		protected IPreferenceManager PreferenceManager
		{
			get { return preferenceManager.Value; }
		}

		private IEnumerable<Assembly> PhoenixAssemblies
		{
			get { return assemblyRegistry.Value.AssembliesForPreferenceLookup; }
		}

		public ObservableDictionary<string, HierarchicalUICommand> PreferenceCommands { get; }

		/// <summary>
		/// Keyed by PreferencePath; values are dynamic so enums, primitives and arrays of them can
		/// share one map.
		/// </summary>
		protected Dictionary<PreferencePath, dynamic> CurrentSettings { get; }
		protected Dictionary<PreferencePath, dynamic> InitialSettings { get; }

		/// <summary>
		/// Filled through RegisterType and searched by simple type name in GetPreferenceType,
		/// before any assembly is scanned.
		/// </summary>
		readonly IList<Type> registeredTypes = new List<Type>();

		protected PreferencePanelViewModelBase(
			IViewModelSupport viewModelSupport,
			Lazy<IPreferenceManager> preferenceManager,
			Lazy<IPreferenceAssemblyRegistry> assemblyRegistry)
			: base(viewModelSupport)
		{
			this.preferenceManager = preferenceManager;
			this.assemblyRegistry = assemblyRegistry;
			phoenixStringResolver = viewModelSupport.StringResolver;

			PreferenceCommands = new ObservableDictionary<string, HierarchicalUICommand>();
			CurrentSettings = new Dictionary<PreferencePath, dynamic>();
			InitialSettings = new Dictionary<PreferencePath, dynamic>();
		}

		/// <summary>
		/// Removes the preference commands together with the base commands, so the subcommands do
		/// not outlive the panel.
		/// </summary>
		protected override void CleanupCommands()
		{
			base.CleanupCommands();
			CleanupPreferenceCommands();
		}

		#region Committable/Regrettable implementation

		public virtual bool IsDirty { get; protected set; }

		/// <summary>
		/// Writes only the entries whose value differs from its snapshot under AreEqual and is not
		/// null; CommitCompleted is raised even when nothing was dirty.
		/// </summary>
		public virtual void Commit(object transactionToken)
		{
			if (IsDirty)
			{
				foreach (var currentSetting in CurrentSettings)
				{
					// Indexing InitialSettings assumes every key in CurrentSettings also has a
					// snapshot, which GetPreference and GatherInitialSettings provide.
					if (!AreEqual(InitialSettings[currentSetting.Key], currentSetting.Value) &&
						currentSetting.Value != null
						)
					{
						PreferenceManager.SetPreference(currentSetting.Key, currentSetting.Value, transactionToken);
					}
				}
			}

			CompleteCommit();
		}

		public virtual bool CanCommit()
		{
			return true;
		}

		public virtual event EventHandler CommitCompleted;

		protected void CompleteCommit()
		{
			if (CommitCompleted != null)
			{
				CommitCompleted(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Raises CancelCompleted only; CurrentSettings keep whatever values were set.
		/// </summary>
		public virtual void Cancel()
		{
			CompleteCancel();
		}

		public virtual event EventHandler CancelCompleted;

		protected void CompleteCancel()
		{
			if (CancelCompleted != null)
			{
				CancelCompleted(this, EventArgs.Empty);
			}
		}

		#endregion

		/// <summary>
		/// Building the commands reads every current value, so the snapshot taken next matches it
		/// and IsDirty ends up false.
		/// </summary>
		protected virtual void LoadPreferenceCommandsFromConfigurationFile(string preferenceGroupName)
		{
			CreatePreferenceCommandsFromConfigurationFile(preferenceGroupName);
			GatherInitialSettings();
		}

		protected virtual void LoadPreferenceCommandsFromLayout(PreferenceLayout layout)
		{
			CreatePreferenceCommandsFromLayout(layout);
			GatherInitialSettings();
		}

		/// <summary>
		/// Copies every current value into the snapshot, replacing earlier entries, so later edits
		/// are measured against this point.
		/// </summary>
		protected void GatherInitialSettings()
		{
			foreach (KeyValuePair<PreferencePath, object> currentSetting in CurrentSettings)
			{
				var key = currentSetting.Key;
				InitialSettings[key] = currentSetting.Value;
			}
			UpdateIsDirty();
		}

		protected void CreatePreferenceCommandsFromConfigurationFile(string preferenceGroupName)
		{
			// A null layout is logged and leaves the panel with no commands.
			var layout = PreferenceManager.LoadConfiguration(preferenceGroupName);
			if (layout == null)
			{
				this.Logger().Error("Unable to load the preference configuration file for the group '{0}'", preferenceGroupName);

				PreferenceCommands.Clear();
				return;
			}

			CreatePreferenceCommandsFromLayout(layout);
		}

		/// <summary>
		/// Clears the old commands before the null check, so passing null leaves the panel empty.
		/// </summary>
		protected virtual void CreatePreferenceCommandsFromLayout(PreferenceLayout layout)
		{
			PreferenceCommands.Clear();

			if (layout == null)
			{
				return;
			}
			foreach (var element in layout.Elements)
			{
				AddPreferenceCommands(layout.Category, element);
			}
		}

		/// <summary>
		/// Gives a key such as "Grid.Main" for element "Grid" and instance "Main", or just "Grid"
		/// when the instance is blank or whitespace.
		/// </summary>
		protected string GetPreferencePathKey(PreferencePath preferencePath)
		{
			if (!string.IsNullOrWhiteSpace(preferencePath.Instance))
			{
				return preferencePath.Element + "." + preferencePath.Instance;
			}

			return preferencePath.Element;
		}

		protected virtual PreferencePath GetPreferencePath(string category, PreferenceElement preferenceElement)
		{
			var path = new PreferencePath
			{
				Category = category,
				Element = preferenceElement.Id,
				Instance = preferenceElement.Instance
			};
			return path;
		}

		protected virtual string GetOptionLabelKey(PreferencePath preferencePath, PreferenceElement preferenceElement, PreferenceOption preferenceOption)
		{
			return string.Format(
				CultureInfo.InvariantCulture,
				this.CommandLabelKeyFormat,
				preferencePath.Category,
				preferenceElement.Id,
				preferenceElement.Instance,
				preferenceOption.Id);
		}

		private string GetOptionDescriptionKey(PreferencePath preferencePath, PreferenceElement preferenceElement, PreferenceOption preferenceOption)
		{
			return GetOptionLabelKey(preferencePath, preferenceElement, preferenceOption) + ".Description";
		}

		private void AddPreferenceCommands(string category, PreferenceElement preferenceElement)
		{
			var preferencePath = GetPreferencePath(category, preferenceElement);

			// Elements whose type cannot be resolved are logged and skipped, so one bad entry does
			// not stop the rest of the layout.
			if(GetPreferenceType(preferenceElement) is not {} preferenceOptionType)
			{
				this.Logger().Error(
						"Trying to configure an unknown {0} preference: {1} of type {2}",
						category, preferenceElement.Id, preferenceElement.ElementType);
				return;
			}

			if (preferenceElement.SelectionMode == SelectionMode.Single)
			{
				AddSingleSelectionCommands(preferenceElement, preferenceOptionType, preferencePath);
			}
			else
			{
				AddMultipleSelectionCommands(preferenceElement, preferenceOptionType, preferencePath);
			}
		}

		void AddSingleSelectionCommands(PreferenceElement preferenceElement, Type preferenceOptionType, PreferencePath preferencePath)
		{
			var key = GetPreferencePathKey(preferencePath);

			var preference = GetPreference(preferencePath, preferenceOptionType);

			// The group is executable only while its named condition holds; an element with no
			// condition is always ready.
			Func<bool> isReadyToExecute = () => preferenceElement.ConditionName is not null
				? EvaluateCondition(preferenceElement.ConditionName, preferencePath)
				: true;

			// create a parent command to group the preferences in
			var commandGroup = new HierarchicalUICommand(() => { }, isReadyToExecute)
			{
				Id = key,
				LabelKey = string.Format(
					CultureInfo.InvariantCulture, CommandGroupHeaderKeyFormat,
					preferencePath.Category, key),
			};

			// The description is resolved lazily through the delegate, so it is looked up at
			// display time and not when the command is built.
			commandGroup.SetResourceDescriptionDelegate(() =>
				GetResourceValueForKey(
					string.Format(
						CultureInfo.InvariantCulture,
						CommandGroupHeaderDescriptionKeyFormat,
						preferencePath.Category, key)));

			// set the checkbox property if it's a bool.
			if (preferenceOptionType == typeof(bool))
			{
				commandGroup.IsChecked = (bool)preference;
				commandGroup.RegisterAction(
					() =>
					{ 
						// Runs after the group's own action and picks the option whose Id matches
						// "True" or "False" ignoring case; Single throws unless exactly one option
						// matches.
						commandGroup.SelectedSubcommand = commandGroup.Subcommands
							.Single(
								command => command.Id.Equals(commandGroup.IsChecked.ToString(), StringComparison.OrdinalIgnoreCase));
						SetPreference(commandGroup.IsChecked, preferencePath);
					},
					isReadyToExecute,
					ExecutionOrder.After);
			}

			// Loop through each option we can set and create a command for each
			foreach (var option in preferenceElement.Options)
			{
				// Each option's Id is converted to the preference type, so an option "3" on an int
				// element becomes the integer 3.
				dynamic value = ParseValue(preferenceOptionType, option);

				Func<bool> isChoiceReady = () => option.ConditionName != null ? EvaluateCondition(option.ConditionName, preferencePath) : true;

				// Create an additional command for the parent component to match the subcommand model that already exists in the UI layer so that we can reuse those prefabricated elements of the UI.
				var command = new UICommand(() => 
				{
					if (preferenceOptionType == typeof(bool))
					{
						commandGroup.IsChecked = (bool)value;
					}
					
					SetPreference(value, preferencePath);
				}, isChoiceReady) { Id = option.Id };
				// An explicit option LabelKey is placed into the format's option slot with
				// ".Description" appended; otherwise the description key is the computed label key
				// plus ".Description".
				var descriptionKey = !string.IsNullOrEmpty(option.LabelKey) ?
					string.Format(
						CultureInfo.InvariantCulture,
						this.CommandLabelKeyFormat,
						preferencePath.Category,
						preferenceElement.Id,
						preferenceElement.Instance,
						option.LabelKey + ".Description"
					) :
					GetOptionDescriptionKey(preferencePath, preferenceElement, option);
				command.SetResourceDescriptionDelegate(() => GetResourceValueForKey(descriptionKey));
				// A literal Label takes precedence, and LabelKey is then cleared; otherwise the
				// option's LabelKey is used, or a key built from the format.
				command.LabelKey = 
					(
						string.IsNullOrEmpty(option.Label) ?
						(string.IsNullOrEmpty(option.LabelKey) ? GetOptionLabelKey(preferencePath, preferenceElement, option) : option.LabelKey) :
						null
					);

				command.Label = !string.IsNullOrEmpty(option.Label) ? option.Label : null;

				commandGroup.Subcommands.Add(command);

				// Comparison on dynamic values is resolved at runtime, so an option whose parsed
				// value equals the stored value starts out selected.
				if (value == preference)
				{
					commandGroup.SelectedSubcommand = command;
				}
			}

			PreferenceCommands[key] = commandGroup;

			// Returns an empty string for keys the resolver does not know, so a missing
			// description shows as blank.
			object GetResourceValueForKey(string descriptionKey)
			{
				if (!phoenixStringResolver.Value.TryGetString(descriptionKey, null, out string resolvedValue))
				{
					return string.Empty;
				}

				return resolvedValue;
			}
		}

		void AddMultipleSelectionCommands(PreferenceElement preferenceElement, Type preferenceOptionType,
			PreferencePath preferencePath)
		{
			// Multi-selection preferences are stored as an array of the element type, such as
			// int[] for an int element.
			var arrayType = preferenceOptionType.MakeArrayType();
			var key = GetPreferencePathKey(preferencePath);

			// Get the array of current values, converted to an IList
			var array = ((IList)GetPreference(preferencePath, arrayType)) ?? Array.CreateInstance(preferenceOptionType, 0);

			// Create a parent command to group the choices in.
			Func<bool> canExecute = () => preferenceElement.ConditionName != null ? EvaluateCondition(preferenceElement.ConditionName, preferencePath) : true;
			var commandGroup = new HierarchicalUICommand(() => { }, canExecute)
			{
				Id = key,
				LabelKey = string.Format(
					CultureInfo.InvariantCulture, CommandGroupHeaderKeyFormat,
					preferencePath.Category, key),
				DescriptionKey = string.Format(
					CultureInfo.InvariantCulture,
					CommandGroupHeaderDescriptionKeyFormat, 
					preferencePath.Category, key)
			};

			foreach (var option in preferenceElement.Options)
			{
				dynamic value = ParseValue(preferenceOptionType, option);

				// Options are toggled, not selected; a disabled option stays unexecutable even
				// when the group's condition holds.
				var command = new UICommand(
					() => TogglePreference(value, preferencePath),
					() => option.IsEnabled && canExecute())
				{
					Id = option.Id,
					LabelKey = 
						!string.IsNullOrEmpty(option.Label) ? null :
						(string.IsNullOrEmpty(option.LabelKey) ?
						string.Format(
							CultureInfo.InvariantCulture,
							this.CommandLabelKeyFormat,
							preferencePath.Category,
							preferenceElement.Id,
							preferenceElement.Instance,
							option.Id) :
						option.LabelKey),
					Label = !string.IsNullOrEmpty(option.Label) ? option.Label : null,
					IsChecked = ((IList)array).Contains(value)
				};

				commandGroup.Subcommands.Add(command);
			}

			PreferenceCommands[key] = commandGroup;
		}

		private void CleanupPreferenceCommands()
		{
			// Clears each group's subcommands before cleaning up the group itself, then empties
			// the dictionary.
			foreach (var menuItemCommand in PreferenceCommands)
			{
				var commandGroup = menuItemCommand.Value;
				foreach (var command in commandGroup.Subcommands)
				{
					command.Cleanup();
				}
				commandGroup.Subcommands.Clear();
				commandGroup.Cleanup();
			}
			PreferenceCommands.Clear();
		}

		private static object ParseValue(Type preferenceType, PreferenceOption choice)
		{
			if (preferenceType.IsEnum)
			{
				// Enum options are parsed by member name, for example Id "Large" becomes that
				// member of the enum type.
				return Convert.ChangeType(Enum.Parse(preferenceType, choice.Id), preferenceType, CultureInfo.InvariantCulture);
			}

			return Convert.ChangeType(choice.Id, preferenceType, CultureInfo.InvariantCulture);
		}

		protected T GetPreference<T>(PreferencePath path)
		{
			return (T)GetPreference(path, typeof(T));
		}

		/// <summary>
		/// The first read of a path loads it from the manager and records it in both maps; later
		/// reads return the cached value, including any unsaved edit.
		/// </summary>
		protected dynamic GetPreference(PreferencePath path, Type type)
		{
			// If it is already in the dictionary then return it.
			if (CurrentSettings.ContainsKey(path))
			{
				return CurrentSettings[path];
			}

			// Otherwise load use the manager's default value from storage.
			var value = PreferenceManager.GetPreference(path, type);

			// if we don't have an initial value record it
			if (!InitialSettings.ContainsKey(path))
			{
				InitialSettings[path] = value;
			}
			CurrentSettings[path] = value;
			return value;
		}

		protected virtual void SetPreference(object choice, PreferencePath path)
		{
			CurrentSettings[path] = choice;
			UpdateIsDirty();
		}

		/// <summary>
		/// When called with a dynamic argument, T is bound at runtime to the option value's type.
		/// The current value must already be cached, which AddMultipleSelectionCommands ensures by
		/// reading it.
		/// </summary>
		protected void TogglePreference<T>(T choice, PreferencePath path)
		{
			// Works on a copy, so the stored array, which may also be the snapshot, is never
			// mutated in place.
			var array = ((IList)CurrentSettings[path])?.Cast<T>().ToList() ?? [];


			if (array.Contains(choice))
			{
				array.Remove(choice);
			}
			else
			{
				array.Add(choice);
			}

			// Storing a new array lets AreEqual compare contents. Toggling 2 on [1,2] gives [1],
			// and toggling it again gives [1,2], which is clean again.
			SetPreference(array.ToArray(), path);
		}

		/// <summary>
		/// Resolves the type in order: built-in aliases, Type.GetType, registered types, the cached
		/// assembly, then every registry assembly. Returns null after logging when none of them
		/// match.
		/// </summary>
		Type GetPreferenceType(PreferenceElement preferenceElement)
		{
			switch (preferenceElement.ElementType)
			{
				case "int":
				case "Int":
					return typeof(int);
				case "double":
				case "Double":
					return typeof(double);
				case "bool":
				case "Bool":
				case "boolean":
				case "Boolean":
					return typeof(bool);
				case "string":
				case "String":
					return typeof(string);
			}

			Type type;

			// Look in .NET framework for types with full name
			type = Type.GetType(preferenceElement.ElementType);
			if (type != null)
			{
				return type;
			}

			// Look among registered types
			type = registeredTypes.FirstOrDefault(t => t.Name == preferenceElement.ElementType);
			if (type != null)
			{
				return type;
			}

			// Look in the last used assembly first
			if (assemblyUsedLastTime != null)
			{
				type = assemblyUsedLastTime.GetExportedTypes().FirstOrDefault(t => t.Name == preferenceElement.ElementType);
				if (type != null)
				{
					return type;
				}
			}

			// Go through all Phoenix assemblies to find the type there
			foreach (var assembly in PhoenixAssemblies)
			{
				type = assembly.GetExportedTypes().FirstOrDefault(t => t.Name == preferenceElement.ElementType);
				if (type is not null)
				{
					// Caching the assembly where the type was found speeds up the lookup for the
					// next element defined alongside it.
					assemblyUsedLastTime = assembly;
					return type;
				}
			}

			// Nothing to return
			this.Logger().Error("Could not find preference element type: " + preferenceElement.ElementType +
								". This might indicate that type is defined in assembly outside of preference registry.");
			return null;
		}
		
		/// <summary>
		/// Dirty when any snapshot entry differs from its current value, so reverting an edit by
		/// hand clears the flag.
		/// </summary>
		void UpdateIsDirty()
		{
			IsDirty = InitialSettings
				.Any(
					c => !AreEqual(CurrentSettings[c.Key], c.Value)
			);
		}

		/// <summary>
		/// Comparison is by value: strings by content, collections ignoring order, and anything
		/// else through Equals.
		/// </summary>
		protected static bool AreEqual(object current, object other)
		{
			if (current == null && other == null)
			{
				return true;
			}
			// A null current value is not ruled out here when other is non-null; that case reaches
			// other.Equals(null), which gives false.
			if (current != null && other == null)
			{
				return false;
			}
			// Can't reference equality - use the exact value
			if (current is string currentString && other is string otherString)
			{
				return otherString.Equals(currentString);
			}

			// Use structural comparison for collection type references
			if (current is IEnumerable listCurrent && other is IEnumerable listOther)
			{
				var currentSorted = listCurrent.Cast<object>().ToArray();
				var otherSorted = listOther.Cast<object>().ToArray();
				Array.Sort(currentSorted);
				Array.Sort(otherSorted);
				return StructuralComparisons.StructuralEqualityComparer.Equals(currentSorted, otherSorted);
			}

			return other.Equals(current);
		}

		/// <summary>
		/// Call this before the layout is loaded, so that GetPreferenceType can find the type by
		/// simple name.
		/// </summary>
		protected void RegisterType(Type type)
		{
			registeredTypes.Add(type);
		}
	}
}
