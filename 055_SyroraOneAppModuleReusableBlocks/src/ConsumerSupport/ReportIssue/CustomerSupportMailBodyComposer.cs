using System;
using System.Text;
using Microsoft.Maui.ApplicationModel;

namespace Syrora.OneApp.Module.ReusableBlocks.Core.ConsumerSupport.ReportIssue;

public interface ICustomerSupportMailBodyComposer
{
    string ComposeSubject();

    string ComposeBody();
}

/// <summary>
/// The support mail names the app and version and the phone's system, so support can match the attached logs.
/// </summary>
public sealed class CustomerSupportMailBodyComposer : ICustomerSupportMailBodyComposer
{
    public string ComposeSubject() => $"{AppInfo.Current.Name} support request";

    public string ComposeBody()
    {
        return new StringBuilder()
               .AppendLine()
               .AppendLine()
               .AppendLine("-----")
               .AppendLine($"App: {AppInfo.Current.Name} {AppInfo.Current.VersionString} ({AppInfo.Current.BuildString})")
               .AppendLine($"System: {Environment.OSVersion}")
               .AppendLine($"Time: {DateTimeOffset.Now:O}")
               .ToString();
    }
}
