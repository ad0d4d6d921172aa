/*
 * Value object that pairs a numeric property with a version and compares by value. Equals matches
 * both fields, with Version compared by its components. GetHashCode folds both fields into one
 * hash, so equal descriptors hash alike in dictionaries or sets. The parameterless constructor
 * gives property 0 and version 0.0.
 */
using System;
using System.Collections.Generic;

namespace Syrora.OneApp.Lib.Hal.Wrapper.Pcs.Infrastructure.Configuration;

internal sealed class ConfigurationPackageDescriptor
{
     public ConfigurationPackageDescriptor():this(0U,new System.Version())
     {
      
     }
     
     public ConfigurationPackageDescriptor(uint hiidProperty, System.Version version)
     {
     	HiidProperty = hiidProperty;
     	Version = version;
     }
    
    public uint HiidProperty { get; }
     public System.Version Version { get; }

    public override bool Equals(object? obj)
    {
        var other = obj as ConfigurationPackageDescriptor;
        return other is not null &&
               this.HiidProperty == other.HiidProperty &&
               EqualityComparer<Version>.Default.Equals(this.Version, other.Version);
    }

    public override int GetHashCode()
    {
        int hashCode = 801865591;
        // Integer overflow here wraps in the default unchecked context instead of throwing.
        hashCode = hashCode * -1521134295 + EqualityComparer<uint>.Default.GetHashCode(HiidProperty);
        hashCode = hashCode * -1521134295 + EqualityComparer<Version>.Default.GetHashCode(Version);
        return hashCode;
    }

    public override string ToString()
    {
        return $"ConfigurationPackageDescriptor: HiidProperty={HiidProperty}, version={Version}";
    }
}
