/*
 * Reads static values from the Java class com/opentok/otc/opentokJNI over JNI so that managed code
 * can use them. Each getter joins the Java method name and its JNI descriptor into a member id. It
 * passes that id to the static-method invoker of the shared _members table and returns the result.
 * The "()I" getters hand back the int directly, and the "()Ljava/lang/String;" getters convert the
 * returned Java string into a .NET string. _members is the only shared state; the class-handle and
 * threshold properties read it too. The getters take no arguments, keep nothing between calls and
 * need no call order among themselves.
 */
namespace Com.Opentok.Otc {
	[global::Android.Runtime.RegisterAttribute ("com/opentok/otc/opentokJNI", DoNotGenerateAcw=true)]
	public partial class OpentokJNI : global::Java.Lang.Object {

		/// <summary>
		/// Hides the inherited class_ref with this binding's own Java class handle, taken from the
		/// peer type of _members. Code in this class therefore points at com/opentok/otc/opentokJNI
		/// rather than at the base Java class.
		/// </summary>
		internal static new global::System.IntPtr class_ref {
			get {
				// The handle is read from _members on every access instead of being stored in a
				// field here, so it always matches the table the getters invoke through.
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		/// <summary>
		/// Gives the base Java.Lang.Object the member table that every getter in this class
		/// resolves its Java method through. The two attributes only hide the property from the
		/// debugger and from editor completion.
		/// </summary>
		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		/// <summary>
		/// Reports this binding's Java class to the base Java.Lang.Object, which uses it together
		/// with ThresholdType as the reference point for this binding's class. It reads the same
		/// handle as class_ref.
		/// </summary>
		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		protected override global::System.IntPtr ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		/// <summary>
		/// Managed counterpart of ThresholdClass: the .NET type that _members records as the peer
		/// of the Java class.
		/// </summary>
		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Wraps an existing Java object reference, where transfer tells the base whether to leave
		/// the handle alone or take over a local or global reference. The constructor is protected,
		/// so only the runtime or a subclass can create instances; none of the static getters below
		/// needs one.
		/// </summary>
		protected OpentokJNI (nint javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='opentokJNI']/method[@name='ENCRYPTION_SECRET_MAXIMUM_LENGTH_get' and count(parameter)=0]"
		[global::Android.Runtime.RegisterAttribute ("ENCRYPTION_SECRET_MAXIMUM_LENGTH_get", "()I", "")]
		public unsafe static int ENCRYPTION_SECRET_MAXIMUM_LENGTH_get ()
		{
			// The id joins the Java method name and its JNI descriptor with a dot, and "()I" means
			// no parameters and an int result. Both halves must match the Java method exactly, or
			// the lookup fails when the invoke line runs.
			const string __id = "ENCRYPTION_SECRET_MAXIMUM_LENGTH_get.()I";
			try {
				// Null is passed as the argument list because the descriptor declares no
				// parameters. The int comes back by value, so there is no Java reference to
				// release afterwards.
				var __rm = _members.StaticMethods.InvokeInt32Method (__id, null);
				// The value is whatever the Java getter returns at call time. Nothing is cached
				// here, so every call crosses into Java again.
				return __rm;
			} finally {
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='opentokJNI']/method[@name='ENCRYPTION_SECRET_MINIMUM_LENGTH_get' and count(parameter)=0]"
		[global::Android.Runtime.RegisterAttribute ("ENCRYPTION_SECRET_MINIMUM_LENGTH_get", "()I", "")]
		public unsafe static int ENCRYPTION_SECRET_MINIMUM_LENGTH_get ()
		{
			// Same "()I" shape as the getter above: no arguments, an int result, and a lookup that
			// depends on the name and descriptor matching the Java side exactly.
			const string __id = "ENCRYPTION_SECRET_MINIMUM_LENGTH_get.()I";
			try {
				// The try has no catch, so an exception raised by the Java call reaches the caller
				// unchanged instead of turning into a default value.
				var __rm = _members.StaticMethods.InvokeInt32Method (__id, null);
				return __rm;
			} finally {
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='opentokJNI']/method[@name='IS_LINUX_get' and count(parameter)=0]"
		[global::Android.Runtime.RegisterAttribute ("IS_LINUX_get", "()I", "")]
		public unsafe static int IS_LINUX_get ()
		{
			// Returns an int, not a bool, so callers compare the number themselves. Its meaning is
			// decided entirely on the Java side.
			const string __id = "IS_LINUX_get.()I";
			try {
				// The call is made against the class handle held by _members, because the Java
				// method is static and needs no object.
				var __rm = _members.StaticMethods.InvokeInt32Method (__id, null);
				return __rm;
			} finally {
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='opentokJNI']/method[@name='IS_MAC_OS_get' and count(parameter)=0]"
		[global::Android.Runtime.RegisterAttribute ("IS_MAC_OS_get", "()I", "")]
		public unsafe static int IS_MAC_OS_get ()
		{
			// Same int getter pattern as IS_LINUX_get, differing only in the Java method named in
			// the id.
			const string __id = "IS_MAC_OS_get.()I";
			try {
				// Each call performs the JNI invocation afresh, so the returned number follows the
				// Java side rather than any value stored here.
				var __rm = _members.StaticMethods.InvokeInt32Method (__id, null);
				return __rm;
			} finally {
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='opentokJNI']/method[@name='OTC_FALSE_get' and count(parameter)=0]"
		[global::Android.Runtime.RegisterAttribute ("OTC_FALSE_get", "()I", "")]
		public unsafe static int OTC_FALSE_get ()
		{
			// The id must stay identical to the name and descriptor in the Register attribute
			// above. Changing one without the other breaks either the lookup or the registration.
			const string __id = "OTC_FALSE_get.()I";
			try {
				// Returns the raw int from Java. No mapping to a managed bool or enum happens
				// here.
				var __rm = _members.StaticMethods.InvokeInt32Method (__id, null);
				return __rm;
			} finally {
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='opentokJNI']/method[@name='OTC_MEDIA_TRANSFORMER_ERROR_SPACE_get' and count(parameter)=0]"
		[global::Android.Runtime.RegisterAttribute ("OTC_MEDIA_TRANSFORMER_ERROR_SPACE_get", "()I", "")]
		public unsafe static int OTC_MEDIA_TRANSFORMER_ERROR_SPACE_get ()
		{
			// Another "()I" getter. Its int result needs no conversion and holds no JNI reference,
			// unlike the string getters further down.
			const string __id = "OTC_MEDIA_TRANSFORMER_ERROR_SPACE_get.()I";
			try {
				var __rm = _members.StaticMethods.InvokeInt32Method (__id, null);
				return __rm;
			} finally {
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='opentokJNI']/method[@name='OTC_MEDIA_TRANSFORMER_TYPE_CUSTOM_get' and count(parameter)=0]"
		[global::Android.Runtime.RegisterAttribute ("OTC_MEDIA_TRANSFORMER_TYPE_CUSTOM_get", "()I", "")]
		public unsafe static int OTC_MEDIA_TRANSFORMER_TYPE_CUSTOM_get ()
		{
			// The id names the Java static method and its no-argument, int-returning descriptor,
			// which is what the static-method table resolves.
			const string __id = "OTC_MEDIA_TRANSFORMER_TYPE_CUSTOM_get.()I";
			try {
				// Passing any argument list here would not match the "()I" descriptor, which is
				// why null is used.
				var __rm = _members.StaticMethods.InvokeInt32Method (__id, null);
				return __rm;
			} finally {
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='opentokJNI']/method[@name='OTC_PUBLISHER_VIDEO_TYPE_CAMERA_get' and count(parameter)=0]"
		[global::Android.Runtime.RegisterAttribute ("OTC_PUBLISHER_VIDEO_TYPE_CAMERA_get", "()I", "")]
		public unsafe static int OTC_PUBLISHER_VIDEO_TYPE_CAMERA_get ()
		{
			// Int getter in the same shape as the others. The value it returns is fixed by the
			// Java class, not computed here.
			const string __id = "OTC_PUBLISHER_VIDEO_TYPE_CAMERA_get.()I";
			try {
				// If the Java class cannot supply this method, the failure surfaces from this call
				// rather than from loading the type.
				var __rm = _members.StaticMethods.InvokeInt32Method (__id, null);
				return __rm;
			} finally {
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='opentokJNI']/method[@name='OTC_PUBLISHER_VIDEO_TYPE_SCREEN_get' and count(parameter)=0]"
		[global::Android.Runtime.RegisterAttribute ("OTC_PUBLISHER_VIDEO_TYPE_SCREEN_get", "()I", "")]
		public unsafe static int OTC_PUBLISHER_VIDEO_TYPE_SCREEN_get ()
		{
			// Last of the int getters: same descriptor, same invoke path, differing only in the
			// method name.
			const string __id = "OTC_PUBLISHER_VIDEO_TYPE_SCREEN_get.()I";
			try {
				var __rm = _members.StaticMethods.InvokeInt32Method (__id, null);
				return __rm;
			} finally {
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='opentokJNI']/method[@name='OTC_STATS_KEY_ACTIVECONNECTION_get' and count(parameter)=0]"
		[global::Android.Runtime.RegisterAttribute ("OTC_STATS_KEY_ACTIVECONNECTION_get", "()Ljava/lang/String;", "")]
		public unsafe static string OTC_STATS_KEY_ACTIVECONNECTION_get ()
		{
			// "Ljava/lang/String;" is the JNI form of a java.lang.String return. Declaring a
			// different return type in the id would make the lookup miss this method.
			const string __id = "OTC_STATS_KEY_ACTIVECONNECTION_get.()Ljava/lang/String;";
			try {
				// InvokeObjectMethod returns a local JNI reference to the Java string, not a .NET
				// string, so the next line must convert and release it.
				var __rm = _members.StaticMethods.InvokeObjectMethod  (__id, null);
				// GetString copies the characters into a new .NET string and, because of
				// TransferLocalRef, deletes the local reference afterwards. A null Java result
				// arrives as a zero handle and yields null; the null-forgiving operator only
				// silences the compiler and changes nothing at run time.
				return global::Android.Runtime.JNIEnv.GetString (__rm.Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef)!;
			} finally {
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='opentokJNI']/method[@name='OTC_STATS_KEY_ACTUALENCBITRATE_get' and count(parameter)=0]"
		[global::Android.Runtime.RegisterAttribute ("OTC_STATS_KEY_ACTUALENCBITRATE_get", "()Ljava/lang/String;", "")]
		public unsafe static string OTC_STATS_KEY_ACTUALENCBITRATE_get ()
		{
			// Same string-getter shape: no parameters, a java.lang.String result, and a lookup
			// keyed on this exact name and descriptor.
			const string __id = "OTC_STATS_KEY_ACTUALENCBITRATE_get.()Ljava/lang/String;";
			try {
				// Deleting the local reference on the next line means that calling this getter in
				// a loop does not pile up JNI local references.
				var __rm = _members.StaticMethods.InvokeObjectMethod  (__id, null);
				return global::Android.Runtime.JNIEnv.GetString (__rm.Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef)!;
			} finally {
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='opentokJNI']/method[@name='OTC_STATS_KEY_AUDIOINPUTLEVEL_get' and count(parameter)=0]"
		[global::Android.Runtime.RegisterAttribute ("OTC_STATS_KEY_AUDIOINPUTLEVEL_get", "()Ljava/lang/String;", "")]
		public unsafe static string OTC_STATS_KEY_AUDIOINPUTLEVEL_get ()
		{
			// The returned text comes entirely from the Java side. This method builds no part of
			// it.
			const string __id = "OTC_STATS_KEY_AUDIOINPUTLEVEL_get.()Ljava/lang/String;";
			try {
				// The try has no catch, so a Java exception from this call reaches the caller and
				// the conversion below is skipped.
				var __rm = _members.StaticMethods.InvokeObjectMethod  (__id, null);
				return global::Android.Runtime.JNIEnv.GetString (__rm.Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef)!;
			} finally {
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='opentokJNI']/method[@name='OTC_STATS_KEY_AUDIOOUTPUTLEVEL_get' and count(parameter)=0]"
		[global::Android.Runtime.RegisterAttribute ("OTC_STATS_KEY_AUDIOOUTPUTLEVEL_get", "()Ljava/lang/String;", "")]
		public unsafe static string OTC_STATS_KEY_AUDIOOUTPUTLEVEL_get ()
		{
			// Mirrors the getter above except for the Java method name in the id.
			const string __id = "OTC_STATS_KEY_AUDIOOUTPUTLEVEL_get.()Ljava/lang/String;";
			try {
				// Each call allocates a fresh .NET string copy, because nothing here keeps an
				// earlier result.
				var __rm = _members.StaticMethods.InvokeObjectMethod  (__id, null);
				return global::Android.Runtime.JNIEnv.GetString (__rm.Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef)!;
			} finally {
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='opentokJNI']/method[@name='OTC_STATS_KEY_AVAILABLERECEIVEBANDWIDTH_get' and count(parameter)=0]"
		[global::Android.Runtime.RegisterAttribute ("OTC_STATS_KEY_AVAILABLERECEIVEBANDWIDTH_get", "()Ljava/lang/String;", "")]
		public unsafe static string OTC_STATS_KEY_AVAILABLERECEIVEBANDWIDTH_get ()
		{
			// The id's method name must match the Register attribute's first argument, and its
			// descriptor the second.
			const string __id = "OTC_STATS_KEY_AVAILABLERECEIVEBANDWIDTH_get.()Ljava/lang/String;";
			try {
				// Static invocation against the class held by _members, since this getter needs no
				// Java object.
				var __rm = _members.StaticMethods.InvokeObjectMethod  (__id, null);
				return global::Android.Runtime.JNIEnv.GetString (__rm.Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef)!;
			} finally {
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='opentokJNI']/method[@name='OTC_STATS_KEY_AVAILABLESENDBANDWIDTH_get' and count(parameter)=0]"
		[global::Android.Runtime.RegisterAttribute ("OTC_STATS_KEY_AVAILABLESENDBANDWIDTH_get", "()Ljava/lang/String;", "")]
		public unsafe static string OTC_STATS_KEY_AVAILABLESENDBANDWIDTH_get ()
		{
			// String getter with no arguments. Its result is converted from a Java string just as
			// in the getters above.
			const string __id = "OTC_STATS_KEY_AVAILABLESENDBANDWIDTH_get.()Ljava/lang/String;";
			try {
				// The reference returned here is local, so it is only valid on this thread until
				// GetString releases it.
				var __rm = _members.StaticMethods.InvokeObjectMethod  (__id, null);
				return global::Android.Runtime.JNIEnv.GetString (__rm.Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef)!;
			} finally {
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='opentokJNI']/method[@name='OTC_STATS_KEY_BUCKETDELAY_get' and count(parameter)=0]"
		[global::Android.Runtime.RegisterAttribute ("OTC_STATS_KEY_BUCKETDELAY_get", "()Ljava/lang/String;", "")]
		public unsafe static string OTC_STATS_KEY_BUCKETDELAY_get ()
		{
			// Another no-argument string getter; only the Java method name differs.
			const string __id = "OTC_STATS_KEY_BUCKETDELAY_get.()Ljava/lang/String;";
			try {
				// The call resolves the method by its id through _members, the same table that
				// backs JniPeerMembers.
				var __rm = _members.StaticMethods.InvokeObjectMethod  (__id, null);
				return global::Android.Runtime.JNIEnv.GetString (__rm.Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef)!;
			} finally {
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='opentokJNI']/method[@name='OTC_STATS_KEY_BYTESRECEIVED_get' and count(parameter)=0]"
		[global::Android.Runtime.RegisterAttribute ("OTC_STATS_KEY_BYTESRECEIVED_get", "()Ljava/lang/String;", "")]
		public unsafe static string OTC_STATS_KEY_BYTESRECEIVED_get ()
		{
			// Name and descriptor both have to match the Java declaration, or the invoke line
			// fails at call time.
			const string __id = "OTC_STATS_KEY_BYTESRECEIVED_get.()Ljava/lang/String;";
			try {
				// Nothing is cached, so repeated calls cross into Java each time.
				var __rm = _members.StaticMethods.InvokeObjectMethod  (__id, null);
				return global::Android.Runtime.JNIEnv.GetString (__rm.Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef)!;
			} finally {
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='opentokJNI']/method[@name='OTC_STATS_KEY_BYTESSENT_get' and count(parameter)=0]"
		[global::Android.Runtime.RegisterAttribute ("OTC_STATS_KEY_BYTESSENT_get", "()Ljava/lang/String;", "")]
		public unsafe static string OTC_STATS_KEY_BYTESSENT_get ()
		{
			// Same pattern as BYTESRECEIVED, naming a different Java getter.
			const string __id = "OTC_STATS_KEY_BYTESSENT_get.()Ljava/lang/String;";
			try {
				// The invoke returns an object reference, which the next line turns into managed
				// text.
				var __rm = _members.StaticMethods.InvokeObjectMethod  (__id, null);
				return global::Android.Runtime.JNIEnv.GetString (__rm.Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef)!;
			} finally {
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='opentokJNI']/method[@name='OTC_STATS_KEY_CANDIDATEPAIR_get' and count(parameter)=0]"
		[global::Android.Runtime.RegisterAttribute ("OTC_STATS_KEY_CANDIDATEPAIR_get", "()Ljava/lang/String;", "")]
		public unsafe static string OTC_STATS_KEY_CANDIDATEPAIR_get ()
		{
			// Its value is whatever string the Java getter returns; the method transforms nothing
			// beyond the JNI-to-.NET conversion.
			const string __id = "OTC_STATS_KEY_CANDIDATEPAIR_get.()Ljava/lang/String;";
			try {
				// A Java exception from this call is not caught here; it reaches the caller.
				var __rm = _members.StaticMethods.InvokeObjectMethod  (__id, null);
				return global::Android.Runtime.JNIEnv.GetString (__rm.Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef)!;
			} finally {
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='opentokJNI']/method[@name='OTC_STATS_KEY_CHANNELID_get' and count(parameter)=0]"
		[global::Android.Runtime.RegisterAttribute ("OTC_STATS_KEY_CHANNELID_get", "()Ljava/lang/String;", "")]
		public unsafe static string OTC_STATS_KEY_CHANNELID_get ()
		{
			// String getter following the same id, invoke and convert sequence.
			const string __id = "OTC_STATS_KEY_CHANNELID_get.()Ljava/lang/String;";
			try {
				// The local reference from this call is handed to GetString, which owns and
				// deletes it.
				var __rm = _members.StaticMethods.InvokeObjectMethod  (__id, null);
				return global::Android.Runtime.JNIEnv.GetString (__rm.Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef)!;
			} finally {
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='opentokJNI']/method[@name='OTC_STATS_KEY_CODECNAME_get' and count(parameter)=0]"
		[global::Android.Runtime.RegisterAttribute ("OTC_STATS_KEY_CODECNAME_get", "()Ljava/lang/String;", "")]
		public unsafe static string OTC_STATS_KEY_CODECNAME_get ()
		{
			// The descriptor's trailing semicolon is part of the JNI class-name syntax and must
			// stay for the lookup to match.
			const string __id = "OTC_STATS_KEY_CODECNAME_get.()Ljava/lang/String;";
			try {
				// Static call; no instance of this binding is created or needed.
				var __rm = _members.StaticMethods.InvokeObjectMethod  (__id, null);
				return global::Android.Runtime.JNIEnv.GetString (__rm.Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef)!;
			} finally {
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='opentokJNI']/method[@name='OTC_STATS_KEY_COMPONENT_get' and count(parameter)=0]"
		[global::Android.Runtime.RegisterAttribute ("OTC_STATS_KEY_COMPONENT_get", "()Ljava/lang/String;", "")]
		public unsafe static string OTC_STATS_KEY_COMPONENT_get ()
		{
			// Same shape as the surrounding string getters; only the method name changes.
			const string __id = "OTC_STATS_KEY_COMPONENT_get.()Ljava/lang/String;";
			try {
				// The result is converted and the local reference freed on the following line.
				var __rm = _members.StaticMethods.InvokeObjectMethod  (__id, null);
				return global::Android.Runtime.JNIEnv.GetString (__rm.Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef)!;
			} finally {
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='opentokJNI']/method[@name='OTC_STATS_KEY_CONTENTNAME_get' and count(parameter)=0]"
		[global::Android.Runtime.RegisterAttribute ("OTC_STATS_KEY_CONTENTNAME_get", "()Ljava/lang/String;", "")]
		public unsafe static string OTC_STATS_KEY_CONTENTNAME_get ()
		{
			// No-argument getter returning a java.lang.String, converted to a .NET string.
			const string __id = "OTC_STATS_KEY_CONTENTNAME_get.()Ljava/lang/String;";
			try {
				// Each call re-enters Java, so a caller reading the value often pays one JNI round
				// trip per read.
				var __rm = _members.StaticMethods.InvokeObjectMethod  (__id, null);
				return global::Android.Runtime.JNIEnv.GetString (__rm.Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef)!;
			} finally {
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='opentokJNI']/method[@name='OTC_STATS_KEY_ECHOCANCELLATIONQUALITYMIN_get' and count(parameter)=0]"
		[global::Android.Runtime.RegisterAttribute ("OTC_STATS_KEY_ECHOCANCELLATIONQUALITYMIN_get", "()Ljava/lang/String;", "")]
		public unsafe static string OTC_STATS_KEY_ECHOCANCELLATIONQUALITYMIN_get ()
		{
			// Its name and descriptor must match the Java side exactly; a mismatch only shows up
			// when this method is first called.
			const string __id = "OTC_STATS_KEY_ECHOCANCELLATIONQUALITYMIN_get.()Ljava/lang/String;";
			try {
				// The returned handle is a local reference, released by GetString through
				// TransferLocalRef.
				var __rm = _members.StaticMethods.InvokeObjectMethod  (__id, null);
				return global::Android.Runtime.JNIEnv.GetString (__rm.Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef)!;
			} finally {
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='opentokJNI']/method[@name='OTC_STATS_KEY_ECHODELAYMEDIAN_get' and count(parameter)=0]"
		[global::Android.Runtime.RegisterAttribute ("OTC_STATS_KEY_ECHODELAYMEDIAN_get", "()Ljava/lang/String;", "")]
		public unsafe static string OTC_STATS_KEY_ECHODELAYMEDIAN_get ()
		{
			// Another string getter in the same pattern, differing only in the Java method it
			// names.
			const string __id = "OTC_STATS_KEY_ECHODELAYMEDIAN_get.()Ljava/lang/String;";
			try {
				// Invoked on the class handle from _members, since the Java method is static.
				var __rm = _members.StaticMethods.InvokeObjectMethod  (__id, null);
				return global::Android.Runtime.JNIEnv.GetString (__rm.Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef)!;
			} finally {
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='opentokJNI']/method[@name='OTC_STATS_KEY_ECHODELAYSTDDEV_get' and count(parameter)=0]"
		[global::Android.Runtime.RegisterAttribute ("OTC_STATS_KEY_ECHODELAYSTDDEV_get", "()Ljava/lang/String;", "")]
		public unsafe static string OTC_STATS_KEY_ECHODELAYSTDDEV_get ()
		{
			// Follows the same three steps: build the id, invoke the method, convert the result.
			const string __id = "OTC_STATS_KEY_ECHODELAYSTDDEV_get.()Ljava/lang/String;";
			try {
				// A null Java string comes back as a zero handle, which GetString returns as null.
				var __rm = _members.StaticMethods.InvokeObjectMethod  (__id, null);
				return global::Android.Runtime.JNIEnv.GetString (__rm.Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef)!;
			} finally {
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='opentokJNI']/method[@name='OTC_STATS_KEY_ECHORETURNLOSSENHANCEMENT_get' and count(parameter)=0]"
		[global::Android.Runtime.RegisterAttribute ("OTC_STATS_KEY_ECHORETURNLOSSENHANCEMENT_get", "()Ljava/lang/String;", "")]
		public unsafe static string OTC_STATS_KEY_ECHORETURNLOSSENHANCEMENT_get ()
		{
			// String getter; the text returned is set by the Java class, not here.
			const string __id = "OTC_STATS_KEY_ECHORETURNLOSSENHANCEMENT_get.()Ljava/lang/String;";
			try {
				// No catch is present, so a failing Java call propagates out of this method.
				var __rm = _members.StaticMethods.InvokeObjectMethod  (__id, null);
				return global::Android.Runtime.JNIEnv.GetString (__rm.Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef)!;
			} finally {
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='opentokJNI']/method[@name='OTC_STATS_KEY_ECHORETURNLOSS_get' and count(parameter)=0]"
		[global::Android.Runtime.RegisterAttribute ("OTC_STATS_KEY_ECHORETURNLOSS_get", "()Ljava/lang/String;", "")]
		public unsafe static string OTC_STATS_KEY_ECHORETURNLOSS_get ()
		{
			// Shares its prefix with the getter above but is a separate Java method with its own
			// id.
			const string __id = "OTC_STATS_KEY_ECHORETURNLOSS_get.()Ljava/lang/String;";
			try {
				// The id is distinct from ECHORETURNLOSSENHANCEMENT_get's, so the two lookups
				// never resolve to the same method.
				var __rm = _members.StaticMethods.InvokeObjectMethod  (__id, null);
				return global::Android.Runtime.JNIEnv.GetString (__rm.Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef)!;
			} finally {
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='opentokJNI']/method[@name='OTC_STATS_KEY_FIRSRECEIVED_get' and count(parameter)=0]"
		[global::Android.Runtime.RegisterAttribute ("OTC_STATS_KEY_FIRSRECEIVED_get", "()Ljava/lang/String;", "")]
		public unsafe static string OTC_STATS_KEY_FIRSRECEIVED_get ()
		{
			// Same no-argument string getter pattern.
			const string __id = "OTC_STATS_KEY_FIRSRECEIVED_get.()Ljava/lang/String;";
			try {
				// The local reference produced here lives only until GetString deletes it on the
				// next line.
				var __rm = _members.StaticMethods.InvokeObjectMethod  (__id, null);
				return global::Android.Runtime.JNIEnv.GetString (__rm.Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef)!;
			} finally {
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='opentokJNI']/method[@name='OTC_STATS_KEY_FIRSSENT_get' and count(parameter)=0]"
		[global::Android.Runtime.RegisterAttribute ("OTC_STATS_KEY_FIRSSENT_get", "()Ljava/lang/String;", "")]
		public unsafe static string OTC_STATS_KEY_FIRSSENT_get ()
		{
			// Counterpart of FIRSRECEIVED_get, naming a different Java method in the id.
			const string __id = "OTC_STATS_KEY_FIRSSENT_get.()Ljava/lang/String;";
			try {
				// Every call produces a new .NET string; nothing is kept between calls.
				var __rm = _members.StaticMethods.InvokeObjectMethod  (__id, null);
				return global::Android.Runtime.JNIEnv.GetString (__rm.Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef)!;
			} finally {
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='opentokJNI']/method[@name='OTC_STATS_KEY_FRAMEHEIGHTRECEIVED_get' and count(parameter)=0]"
		[global::Android.Runtime.RegisterAttribute ("OTC_STATS_KEY_FRAMEHEIGHTRECEIVED_get", "()Ljava/lang/String;", "")]
		public unsafe static string OTC_STATS_KEY_FRAMEHEIGHTRECEIVED_get ()
		{
			// String getter whose id must exactly match the Java method name and descriptor.
			const string __id = "OTC_STATS_KEY_FRAMEHEIGHTRECEIVED_get.()Ljava/lang/String;";
			try {
				// Static invocation through _members with an empty argument list.
				var __rm = _members.StaticMethods.InvokeObjectMethod  (__id, null);
				return global::Android.Runtime.JNIEnv.GetString (__rm.Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef)!;
			} finally {
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='opentokJNI']/method[@name='OTC_STATS_KEY_FRAMEHEIGHTSENT_get' and count(parameter)=0]"
		[global::Android.Runtime.RegisterAttribute ("OTC_STATS_KEY_FRAMEHEIGHTSENT_get", "()Ljava/lang/String;", "")]
		public unsafe static string OTC_STATS_KEY_FRAMEHEIGHTSENT_get ()
		{
			// Same pattern as FRAMEHEIGHTRECEIVED_get with its own Java method name.
			const string __id = "OTC_STATS_KEY_FRAMEHEIGHTSENT_get.()Ljava/lang/String;";
			try {
				// The result is an object reference that needs conversion, unlike the int getters
				// near the top of the class.
				var __rm = _members.StaticMethods.InvokeObjectMethod  (__id, null);
				return global::Android.Runtime.JNIEnv.GetString (__rm.Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef)!;
			} finally {
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='opentokJNI']/method[@name='OTC_STATS_KEY_FRAMERATEDECODED_get' and count(parameter)=0]"
		[global::Android.Runtime.RegisterAttribute ("OTC_STATS_KEY_FRAMERATEDECODED_get", "()Ljava/lang/String;", "")]
		public unsafe static string OTC_STATS_KEY_FRAMERATEDECODED_get ()
		{
			// Returns a java.lang.String converted to .NET. The method does no parsing of the
			// text.
			const string __id = "OTC_STATS_KEY_FRAMERATEDECODED_get.()Ljava/lang/String;";
			try {
				// A Java exception from this call propagates to the caller.
				var __rm = _members.StaticMethods.InvokeObjectMethod  (__id, null);
				return global::Android.Runtime.JNIEnv.GetString (__rm.Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef)!;
			} finally {
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='opentokJNI']/method[@name='OTC_STATS_KEY_FRAMERATEINPUT_get' and count(parameter)=0]"
		[global::Android.Runtime.RegisterAttribute ("OTC_STATS_KEY_FRAMERATEINPUT_get", "()Ljava/lang/String;", "")]
		public unsafe static string OTC_STATS_KEY_FRAMERATEINPUT_get ()
		{
			// Another member of the FRAMERATE group of getters, each invoking a separate Java
			// method.
			const string __id = "OTC_STATS_KEY_FRAMERATEINPUT_get.()Ljava/lang/String;";
			try {
				// The local reference is consumed and freed by the conversion that follows.
				var __rm = _members.StaticMethods.InvokeObjectMethod  (__id, null);
				return global::Android.Runtime.JNIEnv.GetString (__rm.Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef)!;
			} finally {
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='opentokJNI']/method[@name='OTC_STATS_KEY_FRAMERATEOUTPUT_get' and count(parameter)=0]"
		[global::Android.Runtime.RegisterAttribute ("OTC_STATS_KEY_FRAMERATEOUTPUT_get", "()Ljava/lang/String;", "")]
		public unsafe static string OTC_STATS_KEY_FRAMERATEOUTPUT_get ()
		{
			// Same shape; only the method name in the id changes.
			const string __id = "OTC_STATS_KEY_FRAMERATEOUTPUT_get.()Ljava/lang/String;";
			try {
				// Re-enters Java on every call, because this method keeps no copy of the result.
				var __rm = _members.StaticMethods.InvokeObjectMethod  (__id, null);
				return global::Android.Runtime.JNIEnv.GetString (__rm.Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef)!;
			} finally {
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='opentokJNI']/method[@name='OTC_STATS_KEY_FRAMERATERECEIVED_get' and count(parameter)=0]"
		[global::Android.Runtime.RegisterAttribute ("OTC_STATS_KEY_FRAMERATERECEIVED_get", "()Ljava/lang/String;", "")]
		public unsafe static string OTC_STATS_KEY_FRAMERATERECEIVED_get ()
		{
			// String getter invoked with no arguments, matching the "()" in its descriptor.
			const string __id = "OTC_STATS_KEY_FRAMERATERECEIVED_get.()Ljava/lang/String;";
			try {
				// The class handle used for the call comes from _members, the same one class_ref
				// returns.
				var __rm = _members.StaticMethods.InvokeObjectMethod  (__id, null);
				return global::Android.Runtime.JNIEnv.GetString (__rm.Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef)!;
			} finally {
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='opentokJNI']/method[@name='OTC_STATS_KEY_FRAMERATESENT_get' and count(parameter)=0]"
		[global::Android.Runtime.RegisterAttribute ("OTC_STATS_KEY_FRAMERATESENT_get", "()Ljava/lang/String;", "")]
		public unsafe static string OTC_STATS_KEY_FRAMERATESENT_get ()
		{
			// Same pattern as FRAMERATERECEIVED_get.
			const string __id = "OTC_STATS_KEY_FRAMERATESENT_get.()Ljava/lang/String;";
			try {
				// TransferLocalRef on the next line releases this reference once the string has
				// been copied.
				var __rm = _members.StaticMethods.InvokeObjectMethod  (__id, null);
				return global::Android.Runtime.JNIEnv.GetString (__rm.Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef)!;
			} finally {
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='opentokJNI']/method[@name='OTC_STATS_KEY_FRAMEWIDTHRECEIVED_get' and count(parameter)=0]"
		[global::Android.Runtime.RegisterAttribute ("OTC_STATS_KEY_FRAMEWIDTHRECEIVED_get", "()Ljava/lang/String;", "")]
		public unsafe static string OTC_STATS_KEY_FRAMEWIDTHRECEIVED_get ()
		{
			// No-argument getter whose Java string result becomes a .NET string.
			const string __id = "OTC_STATS_KEY_FRAMEWIDTHRECEIVED_get.()Ljava/lang/String;";
			try {
				// Name and descriptor must match the Java declaration, or this call fails.
				var __rm = _members.StaticMethods.InvokeObjectMethod  (__id, null);
				return global::Android.Runtime.JNIEnv.GetString (__rm.Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef)!;
			} finally {
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='opentokJNI']/method[@name='OTC_STATS_KEY_FRAMEWIDTHSENT_get' and count(parameter)=0]"
		[global::Android.Runtime.RegisterAttribute ("OTC_STATS_KEY_FRAMEWIDTHSENT_get", "()Ljava/lang/String;", "")]
		public unsafe static string OTC_STATS_KEY_FRAMEWIDTHSENT_get ()
		{
			// Counterpart of FRAMEWIDTHRECEIVED_get with its own Java method.
			const string __id = "OTC_STATS_KEY_FRAMEWIDTHSENT_get.()Ljava/lang/String;";
			try {
				// Static invocation; the argument list is null because none is declared.
				var __rm = _members.StaticMethods.InvokeObjectMethod  (__id, null);
				return global::Android.Runtime.JNIEnv.GetString (__rm.Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef)!;
			} finally {
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='opentokJNI']/method[@name='OTC_STATS_KEY_INITIATOR_get' and count(parameter)=0]"
		[global::Android.Runtime.RegisterAttribute ("OTC_STATS_KEY_INITIATOR_get", "()Ljava/lang/String;", "")]
		public unsafe static string OTC_STATS_KEY_INITIATOR_get ()
		{
			// String getter; the returned text is supplied wholly by the Java class.
			const string __id = "OTC_STATS_KEY_INITIATOR_get.()Ljava/lang/String;";
			try {
				// Exceptions from the Java side are not handled here and reach the caller.
				var __rm = _members.StaticMethods.InvokeObjectMethod  (__id, null);
				return global::Android.Runtime.JNIEnv.GetString (__rm.Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef)!;
			} finally {
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='opentokJNI']/method[@name='OTC_STATS_KEY_JITTERRECEIVED_get' and count(parameter)=0]"
		[global::Android.Runtime.RegisterAttribute ("OTC_STATS_KEY_JITTERRECEIVED_get", "()Ljava/lang/String;", "")]
		public unsafe static string OTC_STATS_KEY_JITTERRECEIVED_get ()
		{
			// Same id, invoke and convert sequence as the other string getters.
			const string __id = "OTC_STATS_KEY_JITTERRECEIVED_get.()Ljava/lang/String;";
			try {
				// The returned local reference must not outlive this method; GetString deletes it.
				var __rm = _members.StaticMethods.InvokeObjectMethod  (__id, null);
				return global::Android.Runtime.JNIEnv.GetString (__rm.Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef)!;
			} finally {
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='opentokJNI']/method[@name='OTC_STATS_KEY_LOCALADDRESS_get' and count(parameter)=0]"
		[global::Android.Runtime.RegisterAttribute ("OTC_STATS_KEY_LOCALADDRESS_get", "()Ljava/lang/String;", "")]
		public unsafe static string OTC_STATS_KEY_LOCALADDRESS_get ()
		{
			// No-argument string getter naming its own Java method.
			const string __id = "OTC_STATS_KEY_LOCALADDRESS_get.()Ljava/lang/String;";
			try {
				// Each call makes a new JNI round trip, because there is no cache here.
				var __rm = _members.StaticMethods.InvokeObjectMethod  (__id, null);
				return global::Android.Runtime.JNIEnv.GetString (__rm.Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef)!;
			} finally {
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='opentokJNI']/method[@name='OTC_STATS_KEY_LOCALCANDIDATEPRIORITY_get' and count(parameter)=0]"
		[global::Android.Runtime.RegisterAttribute ("OTC_STATS_KEY_LOCALCANDIDATEPRIORITY_get", "()Ljava/lang/String;", "")]
		public unsafe static string OTC_STATS_KEY_LOCALCANDIDATEPRIORITY_get ()
		{
			// Same pattern; the id must stay in step with the Register attribute above.
			const string __id = "OTC_STATS_KEY_LOCALCANDIDATEPRIORITY_get.()Ljava/lang/String;";
			try {
				// The result is a java.lang.String reference, converted on the next line.
				var __rm = _members.StaticMethods.InvokeObjectMethod  (__id, null);
				return global::Android.Runtime.JNIEnv.GetString (__rm.Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef)!;
			} finally {
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='opentokJNI']/method[@name='OTC_STATS_KEY_LOCALCANDIDATETYPE_get' and count(parameter)=0]"
		[global::Android.Runtime.RegisterAttribute ("OTC_STATS_KEY_LOCALCANDIDATETYPE_get", "()Ljava/lang/String;", "")]
		public unsafe static string OTC_STATS_KEY_LOCALCANDIDATETYPE_get ()
		{
			// Another LOCALCANDIDATE getter with its own Java method name.
			const string __id = "OTC_STATS_KEY_LOCALCANDIDATETYPE_get.()Ljava/lang/String;";
			try {
				// Invoked against the static class handle from _members.
				var __rm = _members.StaticMethods.InvokeObjectMethod  (__id, null);
				return global::Android.Runtime.JNIEnv.GetString (__rm.Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef)!;
			} finally {
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='opentokJNI']/method[@name='OTC_STATS_KEY_LOCALRELAYPROTOCOL_get' and count(parameter)=0]"
		[global::Android.Runtime.RegisterAttribute ("OTC_STATS_KEY_LOCALRELAYPROTOCOL_get", "()Ljava/lang/String;", "")]
		public unsafe static string OTC_STATS_KEY_LOCALRELAYPROTOCOL_get ()
		{
			// String getter following the common pattern.
			const string __id = "OTC_STATS_KEY_LOCALRELAYPROTOCOL_get.()Ljava/lang/String;";
			try {
				// A null Java result becomes a zero handle and then a null .NET string.
				var __rm = _members.StaticMethods.InvokeObjectMethod  (__id, null);
				return global::Android.Runtime.JNIEnv.GetString (__rm.Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef)!;
			} finally {
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='opentokJNI']/method[@name='OTC_STATS_KEY_NACKSRECEIVED_get' and count(parameter)=0]"
		[global::Android.Runtime.RegisterAttribute ("OTC_STATS_KEY_NACKSRECEIVED_get", "()Ljava/lang/String;", "")]
		public unsafe static string OTC_STATS_KEY_NACKSRECEIVED_get ()
		{
			// Same shape as the neighbouring string getters.
			const string __id = "OTC_STATS_KEY_NACKSRECEIVED_get.()Ljava/lang/String;";
			try {
				// The local reference from this call is freed after conversion, so repeated calls
				// do not accumulate references.
				var __rm = _members.StaticMethods.InvokeObjectMethod  (__id, null);
				return global::Android.Runtime.JNIEnv.GetString (__rm.Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef)!;
			} finally {
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='opentokJNI']/method[@name='OTC_STATS_KEY_NACKSSENT_get' and count(parameter)=0]"
		[global::Android.Runtime.RegisterAttribute ("OTC_STATS_KEY_NACKSSENT_get", "()Ljava/lang/String;", "")]
		public unsafe static string OTC_STATS_KEY_NACKSSENT_get ()
		{
			// Counterpart of NACKSRECEIVED_get, resolving a different Java method.
			const string __id = "OTC_STATS_KEY_NACKSSENT_get.()Ljava/lang/String;";
			try {
				// No catch is present, so Java failures propagate.
				var __rm = _members.StaticMethods.InvokeObjectMethod  (__id, null);
				return global::Android.Runtime.JNIEnv.GetString (__rm.Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef)!;
			} finally {
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='opentokJNI']/method[@name='OTC_STATS_KEY_PACKETSLOST_get' and count(parameter)=0]"
		[global::Android.Runtime.RegisterAttribute ("OTC_STATS_KEY_PACKETSLOST_get", "()Ljava/lang/String;", "")]
		public unsafe static string OTC_STATS_KEY_PACKETSLOST_get ()
		{
			// String getter with no parameters and a java.lang.String result.
			const string __id = "OTC_STATS_KEY_PACKETSLOST_get.()Ljava/lang/String;";
			try {
				// Each call returns a fresh copy; nothing is stored in this class.
				var __rm = _members.StaticMethods.InvokeObjectMethod  (__id, null);
				return global::Android.Runtime.JNIEnv.GetString (__rm.Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef)!;
			} finally {
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='opentokJNI']/method[@name='OTC_STATS_KEY_PACKETSRECEIVED_get' and count(parameter)=0]"
		[global::Android.Runtime.RegisterAttribute ("OTC_STATS_KEY_PACKETSRECEIVED_get", "()Ljava/lang/String;", "")]
		public unsafe static string OTC_STATS_KEY_PACKETSRECEIVED_get ()
		{
			// Same pattern; only the Java method name differs.
			const string __id = "OTC_STATS_KEY_PACKETSRECEIVED_get.()Ljava/lang/String;";
			try {
				// Static call through _members with a null argument list.
				var __rm = _members.StaticMethods.InvokeObjectMethod  (__id, null);
				return global::Android.Runtime.JNIEnv.GetString (__rm.Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef)!;
			} finally {
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='opentokJNI']/method[@name='OTC_STATS_KEY_PACKETSSENT_get' and count(parameter)=0]"
		[global::Android.Runtime.RegisterAttribute ("OTC_STATS_KEY_PACKETSSENT_get", "()Ljava/lang/String;", "")]
		public unsafe static string OTC_STATS_KEY_PACKETSSENT_get ()
		{
			// Counterpart of PACKETSRECEIVED_get.
			const string __id = "OTC_STATS_KEY_PACKETSSENT_get.()Ljava/lang/String;";
			try {
				// The local reference is handed to GetString, which deletes it after copying.
				var __rm = _members.StaticMethods.InvokeObjectMethod  (__id, null);
				return global::Android.Runtime.JNIEnv.GetString (__rm.Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef)!;
			} finally {
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='opentokJNI']/method[@name='OTC_STATS_KEY_READABLE_get' and count(parameter)=0]"
		[global::Android.Runtime.RegisterAttribute ("OTC_STATS_KEY_READABLE_get", "()Ljava/lang/String;", "")]
		public unsafe static string OTC_STATS_KEY_READABLE_get ()
		{
			// String getter whose value is defined on the Java side.
			const string __id = "OTC_STATS_KEY_READABLE_get.()Ljava/lang/String;";
			try {
				// A mismatch between this id and the Java method shows up only when this line
				// runs.
				var __rm = _members.StaticMethods.InvokeObjectMethod  (__id, null);
				return global::Android.Runtime.JNIEnv.GetString (__rm.Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef)!;
			} finally {
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='opentokJNI']/method[@name='OTC_STATS_KEY_REMOTEADDRESS_get' and count(parameter)=0]"
		[global::Android.Runtime.RegisterAttribute ("OTC_STATS_KEY_REMOTEADDRESS_get", "()Ljava/lang/String;", "")]
		public unsafe static string OTC_STATS_KEY_REMOTEADDRESS_get ()
		{
			// Same shape as LOCALADDRESS_get but naming a different Java method.
			const string __id = "OTC_STATS_KEY_REMOTEADDRESS_get.()Ljava/lang/String;";
			try {
				// Re-enters Java on each call.
				var __rm = _members.StaticMethods.InvokeObjectMethod  (__id, null);
				return global::Android.Runtime.JNIEnv.GetString (__rm.Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef)!;
			} finally {
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='opentokJNI']/method[@name='OTC_STATS_KEY_REMOTECANDIDATETYPE_get' and count(parameter)=0]"
		[global::Android.Runtime.RegisterAttribute ("OTC_STATS_KEY_REMOTECANDIDATETYPE_get", "()Ljava/lang/String;", "")]
		public unsafe static string OTC_STATS_KEY_REMOTECANDIDATETYPE_get ()
		{
			// String getter in the common pattern.
			const string __id = "OTC_STATS_KEY_REMOTECANDIDATETYPE_get.()Ljava/lang/String;";
			try {
				// The result is converted and its local reference released on the next line.
				var __rm = _members.StaticMethods.InvokeObjectMethod  (__id, null);
				return global::Android.Runtime.JNIEnv.GetString (__rm.Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef)!;
			} finally {
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='opentokJNI']/method[@name='OTC_STATS_KEY_REMOTERELAYPROTOCOL_get' and count(parameter)=0]"
		[global::Android.Runtime.RegisterAttribute ("OTC_STATS_KEY_REMOTERELAYPROTOCOL_get", "()Ljava/lang/String;", "")]
		public unsafe static string OTC_STATS_KEY_REMOTERELAYPROTOCOL_get ()
		{
			// Counterpart of LOCALRELAYPROTOCOL_get with its own id.
			const string __id = "OTC_STATS_KEY_REMOTERELAYPROTOCOL_get.()Ljava/lang/String;";
			try {
				// Static invocation; no object of this binding is involved.
				var __rm = _members.StaticMethods.InvokeObjectMethod  (__id, null);
				return global::Android.Runtime.JNIEnv.GetString (__rm.Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef)!;
			} finally {
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='opentokJNI']/method[@name='OTC_STATS_KEY_RETRANSMITBITRATE_get' and count(parameter)=0]"
		[global::Android.Runtime.RegisterAttribute ("OTC_STATS_KEY_RETRANSMITBITRATE_get", "()Ljava/lang/String;", "")]
		public unsafe static string OTC_STATS_KEY_RETRANSMITBITRATE_get ()
		{
			// Same no-argument string getter pattern.
			const string __id = "OTC_STATS_KEY_RETRANSMITBITRATE_get.()Ljava/lang/String;";
			try {
				// Java exceptions from this call propagate, since only an empty finally follows.
				var __rm = _members.StaticMethods.InvokeObjectMethod  (__id, null);
				return global::Android.Runtime.JNIEnv.GetString (__rm.Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef)!;
			} finally {
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='opentokJNI']/method[@name='OTC_STATS_KEY_RTT_get' and count(parameter)=0]"
		[global::Android.Runtime.RegisterAttribute ("OTC_STATS_KEY_RTT_get", "()Ljava/lang/String;", "")]
		public unsafe static string OTC_STATS_KEY_RTT_get ()
		{
			// Shortest method name here, but the same id, invoke and convert steps apply.
			const string __id = "OTC_STATS_KEY_RTT_get.()Ljava/lang/String;";
			try {
				// Each call produces a new .NET string from the Java result.
				var __rm = _members.StaticMethods.InvokeObjectMethod  (__id, null);
				return global::Android.Runtime.JNIEnv.GetString (__rm.Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef)!;
			} finally {
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='opentokJNI']/method[@name='OTC_STATS_KEY_SSRC_get' and count(parameter)=0]"
		[global::Android.Runtime.RegisterAttribute ("OTC_STATS_KEY_SSRC_get", "()Ljava/lang/String;", "")]
		public unsafe static string OTC_STATS_KEY_SSRC_get ()
		{
			// String getter whose id must match the Java method exactly.
			const string __id = "OTC_STATS_KEY_SSRC_get.()Ljava/lang/String;";
			try {
				// Invoked on the class handle held by _members.
				var __rm = _members.StaticMethods.InvokeObjectMethod  (__id, null);
				return global::Android.Runtime.JNIEnv.GetString (__rm.Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef)!;
			} finally {
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='opentokJNI']/method[@name='OTC_STATS_KEY_TARGETENCBITRATE_get' and count(parameter)=0]"
		[global::Android.Runtime.RegisterAttribute ("OTC_STATS_KEY_TARGETENCBITRATE_get", "()Ljava/lang/String;", "")]
		public unsafe static string OTC_STATS_KEY_TARGETENCBITRATE_get ()
		{
			// Same pattern as ACTUALENCBITRATE_get, naming a different Java method.
			const string __id = "OTC_STATS_KEY_TARGETENCBITRATE_get.()Ljava/lang/String;";
			try {
				// The local reference returned here is released by TransferLocalRef after
				// conversion.
				var __rm = _members.StaticMethods.InvokeObjectMethod  (__id, null);
				return global::Android.Runtime.JNIEnv.GetString (__rm.Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef)!;
			} finally {
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='opentokJNI']/method[@name='OTC_STATS_KEY_TRACKID_get' and count(parameter)=0]"
		[global::Android.Runtime.RegisterAttribute ("OTC_STATS_KEY_TRACKID_get", "()Ljava/lang/String;", "")]
		public unsafe static string OTC_STATS_KEY_TRACKID_get ()
		{
			// String getter following the common shape.
			const string __id = "OTC_STATS_KEY_TRACKID_get.()Ljava/lang/String;";
			try {
				// No result is cached, so every call crosses into Java.
				var __rm = _members.StaticMethods.InvokeObjectMethod  (__id, null);
				return global::Android.Runtime.JNIEnv.GetString (__rm.Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef)!;
			} finally {
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='opentokJNI']/method[@name='OTC_STATS_KEY_TRANSMITBITRATE_get' and count(parameter)=0]"
		[global::Android.Runtime.RegisterAttribute ("OTC_STATS_KEY_TRANSMITBITRATE_get", "()Ljava/lang/String;", "")]
		public unsafe static string OTC_STATS_KEY_TRANSMITBITRATE_get ()
		{
			// Same pattern as RETRANSMITBITRATE_get with its own Java method.
			const string __id = "OTC_STATS_KEY_TRANSMITBITRATE_get.()Ljava/lang/String;";
			try {
				// Java failures are not caught here and reach the caller.
				var __rm = _members.StaticMethods.InvokeObjectMethod  (__id, null);
				return global::Android.Runtime.JNIEnv.GetString (__rm.Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef)!;
			} finally {
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='opentokJNI']/method[@name='OTC_STATS_KEY_TRANSPORTID_get' and count(parameter)=0]"
		[global::Android.Runtime.RegisterAttribute ("OTC_STATS_KEY_TRANSPORTID_get", "()Ljava/lang/String;", "")]
		public unsafe static string OTC_STATS_KEY_TRANSPORTID_get ()
		{
			// Last string getter: the same id format, static invoke and Java-to-.NET string
			// conversion as the rest.
			const string __id = "OTC_STATS_KEY_TRANSPORTID_get.()Ljava/lang/String;";
			try {
				// The returned local reference is consumed by GetString, which copies the text and
				// deletes the reference.
				var __rm = _members.StaticMethods.InvokeObjectMethod  (__id, null);
				return global::Android.Runtime.JNIEnv.GetString (__rm.Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef)!;
			} finally {
			}
		}
	}
}
