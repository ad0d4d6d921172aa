/*
 * WCF contract that checks a medium's availability by its connection string and returns a nullable
 * bool.
 */
using System.ServiceModel;

namespace Syrora.MpHal.MediumDetectionManager;

[ServiceContract]
public interface IMediumDetection
{
    [OperationContract]
    public bool? IsMediumAvailable(string mediumConnectionString);
}
