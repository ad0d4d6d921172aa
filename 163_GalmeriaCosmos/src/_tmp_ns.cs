namespace Galmeria.NvApi { internal class _TmpNs1 {} }
namespace Nautilus { internal class _TmpNs2 {} }
namespace UsbHidTransport { internal class _TmpNs3 {} }
