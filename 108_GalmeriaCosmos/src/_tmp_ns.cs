namespace Galmeria.Cosmos.Stream { internal class _TmpNs1 {} }
