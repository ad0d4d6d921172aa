internal delegate void _JniMarshal_PPD_V(nint jnienv, nint klass, double p0);
/// <summary>
/// Four F letters mean four float parameters follow klass, and V means nothing is returned.
/// </summary>
internal delegate void _JniMarshal_PPFFFF_V(nint jnienv, nint klass, float p0, float p1, float p2, float p3);
internal delegate void _JniMarshal_PPFF_V(nint jnienv, nint klass, float p0, float p1);
internal delegate void _JniMarshal_PPF_V(nint jnienv, nint klass, float p0);
internal delegate nint _JniMarshal_PPIIIIII_L(nint jnienv, nint klass, int p0, int p1, int p2, int p3, int p4, int p5);
internal delegate void _JniMarshal_PPIIIII_V(nint jnienv, nint klass, int p0, int p1, int p2, int p3, int p4);
/// <summary>
/// A return letter of L makes the delegate return nint, a JNI object reference, here after four int
/// arguments.
/// </summary>
internal delegate nint _JniMarshal_PPIIII_L(nint jnienv, nint klass, int p0, int p1, int p2, int p3);
internal delegate void _JniMarshal_PPIII_V(nint jnienv, nint klass, int p0, int p1, int p2);
internal delegate void _JniMarshal_PPII_V(nint jnienv, nint klass, int p0, int p1);
internal delegate bool _JniMarshal_PPII_Z(nint jnienv, nint klass, int p0, int p1);
/// <summary>
/// Mixed shapes keep the argument order exactly as spelled: one int, then a reference, then six
/// ints.
/// </summary>
internal delegate void _JniMarshal_PPILIIIIII_V(nint jnienv, nint klass, int p0, nint p1, int p2, int p3, int p4, int p5, int p6, int p7);
internal delegate void _JniMarshal_PPILJ_V(nint jnienv, nint klass, int p0, nint p1, long p2);
internal delegate nint _JniMarshal_PPI_L(nint jnienv, nint klass, int p0);
internal delegate void _JniMarshal_PPI_V(nint jnienv, nint klass, int p0);
/// <summary>
/// J maps to long in both directions: one long in, one long out.
/// </summary>
internal delegate long _JniMarshal_PPJ_J(nint jnienv, nint klass, long p0);
internal delegate nint _JniMarshal_PPJ_L(nint jnienv, nint klass, long p0);
internal delegate void _JniMarshal_PPJ_V(nint jnienv, nint klass, long p0);
/// <summary>
/// Z parameters are declared as C# bool; this shape takes a reference, a float, a reference and a
/// bool.
/// </summary>
internal delegate void _JniMarshal_PPLFLZ_V(nint jnienv, nint klass, nint p0, float p1, nint p2, bool p3);
internal delegate void _JniMarshal_PPLFL_V(nint jnienv, nint klass, nint p0, float p1, nint p2);
internal delegate void _JniMarshal_PPLF_V(nint jnienv, nint klass, nint p0, float p1);
internal delegate void _JniMarshal_PPLIIIIL_V(nint jnienv, nint klass, nint p0, int p1, int p2, int p3, int p4, nint p5);
internal delegate void _JniMarshal_PPLIIIIZL_V(nint jnienv, nint klass, nint p0, int p1, int p2, int p3, int p4, bool p5, nint p6);
internal delegate void _JniMarshal_PPLIIIIZ_V(nint jnienv, nint klass, nint p0, int p1, int p2, int p3, int p4, bool p5);
internal delegate void _JniMarshal_PPLIII_V(nint jnienv, nint klass, nint p0, int p1, int p2, int p3);
internal delegate void _JniMarshal_PPLIIL_V(nint jnienv, nint klass, nint p0, int p1, int p2, nint p3);
internal delegate nint _JniMarshal_PPLII_L(nint jnienv, nint klass, nint p0, int p1, int p2);
internal delegate void _JniMarshal_PPLII_V(nint jnienv, nint klass, nint p0, int p1, int p2);
internal delegate bool _JniMarshal_PPLII_Z(nint jnienv, nint klass, nint p0, int p1, int p2);
internal delegate void _JniMarshal_PPLIL_V(nint jnienv, nint klass, nint p0, int p1, nint p2);
internal delegate int _JniMarshal_PPLI_I(nint jnienv, nint klass, nint p0, int p1);
internal delegate nint _JniMarshal_PPLI_L(nint jnienv, nint klass, nint p0, int p1);
internal delegate void _JniMarshal_PPLI_V(nint jnienv, nint klass, nint p0, int p1);
internal delegate void _JniMarshal_PPLLIIIIII_V(nint jnienv, nint klass, nint p0, nint p1, int p2, int p3, int p4, int p5, int p6, int p7);
internal delegate void _JniMarshal_PPLLII_V(nint jnienv, nint klass, nint p0, nint p1, int p2, int p3);
/// <summary>
/// The longest shape here takes fourteen arguments after klass: three references, nine ints, a bool
/// and a final reference.
/// </summary>
internal delegate void _JniMarshal_PPLLLIIIIIIIIIZL_V(nint jnienv, nint klass, nint p0, nint p1, nint p2, int p3, int p4, int p5, int p6, int p7, int p8, int p9, int p10, int p11, bool p12, nint p13);
internal delegate void _JniMarshal_PPLLLIIIIIIIIIZ_V(nint jnienv, nint klass, nint p0, nint p1, nint p2, int p3, int p4, int p5, int p6, int p7, int p8, int p9, int p10, int p11, bool p12);
internal delegate void _JniMarshal_PPLLLIIII_V(nint jnienv, nint klass, nint p0, nint p1, nint p2, int p3, int p4, int p5, int p6);
internal delegate void _JniMarshal_PPLLLLL_V(nint jnienv, nint klass, nint p0, nint p1, nint p2, nint p3, nint p4);
internal delegate void _JniMarshal_PPLLLL_V(nint jnienv, nint klass, nint p0, nint p1, nint p2, nint p3);
internal delegate void _JniMarshal_PPLLLZ_V(nint jnienv, nint klass, nint p0, nint p1, nint p2, bool p3);
internal delegate nint _JniMarshal_PPLLL_L(nint jnienv, nint klass, nint p0, nint p1, nint p2);
internal delegate void _JniMarshal_PPLLL_V(nint jnienv, nint klass, nint p0, nint p1, nint p2);
internal delegate bool _JniMarshal_PPLLL_Z(nint jnienv, nint klass, nint p0, nint p1, nint p2);
internal delegate void _JniMarshal_PPLLZ_V(nint jnienv, nint klass, nint p0, nint p1, bool p2);
internal delegate nint _JniMarshal_PPLL_L(nint jnienv, nint klass, nint p0, nint p1);
internal delegate void _JniMarshal_PPLL_V(nint jnienv, nint klass, nint p0, nint p1);
internal delegate bool _JniMarshal_PPLL_Z(nint jnienv, nint klass, nint p0, nint p1);
internal delegate void _JniMarshal_PPLZ_V(nint jnienv, nint klass, nint p0, bool p1);
internal delegate bool _JniMarshal_PPLZ_Z(nint jnienv, nint klass, nint p0, bool p1);
/// <summary>
/// This and the next three share a single reference argument and differ only in return type: int,
/// nint, void and bool.
/// </summary>
internal delegate int _JniMarshal_PPL_I(nint jnienv, nint klass, nint p0);
internal delegate nint _JniMarshal_PPL_L(nint jnienv, nint klass, nint p0);
/// <summary>
/// Has the shape of a "(Ljava/lang/String;)V" method such as onAddFailure: one reference in,
/// nothing out.
/// </summary>
internal delegate void _JniMarshal_PPL_V(nint jnienv, nint klass, nint p0);
internal delegate bool _JniMarshal_PPL_Z(nint jnienv, nint klass, nint p0);
internal delegate void _JniMarshal_PPZIIII_V(nint jnienv, nint klass, bool p0, int p1, int p2, int p3, int p4);
internal delegate nint _JniMarshal_PPZZ_L(nint jnienv, nint klass, bool p0, bool p1);
internal delegate nint _JniMarshal_PPZ_L(nint jnienv, nint klass, bool p0);
internal delegate void _JniMarshal_PPZ_V(nint jnienv, nint klass, bool p0);
internal delegate bool _JniMarshal_PPZ_Z(nint jnienv, nint klass, bool p0);
/// <summary>
/// From here on, the shapes take nothing beyond jnienv and klass and differ only in return letter,
/// D through Z.
/// </summary>
internal delegate double _JniMarshal_PP_D(nint jnienv, nint klass);
internal delegate float _JniMarshal_PP_F(nint jnienv, nint klass);
internal delegate int _JniMarshal_PP_I(nint jnienv, nint klass);
internal delegate long _JniMarshal_PP_J(nint jnienv, nint klass);
internal delegate nint _JniMarshal_PP_L(nint jnienv, nint klass);
internal delegate void _JniMarshal_PP_V(nint jnienv, nint klass);
/// <summary>
/// Matches a Java method with signature "()Z", such as isScreencast.
/// </summary>
internal delegate bool _JniMarshal_PP_Z(nint jnienv, nint klass);
