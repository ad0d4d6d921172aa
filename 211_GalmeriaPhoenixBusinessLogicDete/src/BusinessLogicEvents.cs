/*
 * Two small result holders each pair a read value with a success flag, and each offers a Failure
 * property that builds a new instance on every access.
 */
namespace Galmeria.Phoenix.BusinessLogic.DetectConnectManager
{
    public class CorrelationIdReadingResult
    {
        public System.Guid? CorrelationId { get;  }
        public bool IsReadSuccessfully { get;  }

        /// <summary>
        /// The parameter is a non-nullable Guid, so CorrelationId always holds a value despite its
        /// nullable type; only IsReadSuccessfully tells a failed read apart.
        /// </summary>
        public CorrelationIdReadingResult(System.Guid correlationId, bool isReadSuccessfully)
        {
            CorrelationId = correlationId;
            IsReadSuccessfully = isReadSuccessfully;
        }

        public static CorrelationIdReadingResult Failure => new CorrelationIdReadingResult(System.Guid.Empty, false);
    }

    public class HiidDataReadingResult
    {
        public Galmeria.Phoenix.HalDataTypes.HiidData Data { get; }
        public bool IsReadSuccessfully { get; }

        public HiidDataReadingResult(Galmeria.Phoenix.HalDataTypes.HiidData data, bool isReadSuccessfully)
        {
            Data = data;
            IsReadSuccessfully = isReadSuccessfully;
        }

        public static HiidDataReadingResult Failure => new HiidDataReadingResult(null, false);
    }
}
