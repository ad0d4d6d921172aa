/*
 * Exposes the Java enum OpentokError$ErrorCode to C# as a sealed Java.Lang.Enum subclass, one
 * static property per Java constant. Every property makes a fresh JNI static field read through
 * the shared _members table and wraps the returned local reference, so no constant is cached in
 * managed memory. Conversion between constants and integers runs through two Java calls:
 * GetErrorCode reads an instance's int code, and FromTypeCode asks Java for the constant matching
 * an int. OpentokError.GetErrorCode returns these objects, so a caller usually chains it with this
 * type's GetErrorCode to get the numeric code.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace OpenTok.Android
{
    public partial class OpentokError
    {
        /// <summary>
        /// No Java class is generated for this type because the enum already exists in the library;
        /// the registered name, with $ for the nested class, must match the Java binary name or
        /// lookups fail at run time.
        /// </summary>
        [global::Android.Runtime.Register("com/opentok/android/OpentokError$ErrorCode", DoNotGenerateAcw = true)]
        public sealed class ErrorCode : global::Java.Lang.Enum
        {
            /// <summary>
            /// Reads the Java static constant AuthorizationFailure on every get; there is no
            /// backing field, so code that compares against it many times should keep the result in
            /// a local.
            /// </summary>
            [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "XA generates references to fields of resource types.")]
            // Metadata.xml XPath field reference: path="/api/package[@name='com.opentok.android']/class[@name='OpentokError.ErrorCode']/field[@name='AuthorizationFailure']"
            [Register("AuthorizationFailure")]
            public static global::OpenTok.Android.OpentokError.ErrorCode AuthorizationFailure
            {
                get
                {
                    // The key is the Java field name, a dot, and its JNI type descriptor; the
                    // compiler does not check this string, so a typo or a renamed Java field shows
                    // up only when the property is read.
                    return global::Java.Lang.Object.GetObject<global::OpenTok.Android.OpentokError.ErrorCode>(_members.StaticFields.GetObjectValue("AuthorizationFailure.Lcom/opentok/android/OpentokError$ErrorCode;").Handle, JniHandleOwnership.TransferLocalRef)!;
                }
            }

            /// <summary>
            /// Wraps the Java constant CameraFailed. Because Java enum constants are singletons,
            /// this refers to the same Java object as any ErrorCode the library returns for that
            /// constant.
            /// </summary>
            [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "XA generates references to fields of resource types.")]
            // Metadata.xml XPath field reference: path="/api/package[@name='com.opentok.android']/class[@name='OpentokError.ErrorCode']/field[@name='CameraFailed']"
            [Register("CameraFailed")]
            public static global::OpenTok.Android.OpentokError.ErrorCode CameraFailed
            {
                get
                {
                    // TransferLocalRef gives the local reference from the field read to the
                    // wrapper, so no explicit DeleteLocalRef is needed, unlike the string handling
                    // in ValueOf.
                    return global::Java.Lang.Object.GetObject<global::OpenTok.Android.OpentokError.ErrorCode>(_members.StaticFields.GetObjectValue("CameraFailed.Lcom/opentok/android/OpentokError$ErrorCode;").Handle, JniHandleOwnership.TransferLocalRef)!;
                }
            }

            /// <summary>
            /// Returns the Java constant ConnectionDropped; the null-forgiving operator at the end
            /// of the getter only quiets the compiler's nullability check and adds no run-time
            /// test.
            /// </summary>
            [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "XA generates references to fields of resource types.")]
            // Metadata.xml XPath field reference: path="/api/package[@name='com.opentok.android']/class[@name='OpentokError.ErrorCode']/field[@name='ConnectionDropped']"
            [Register("ConnectionDropped")]
            public static global::OpenTok.Android.OpentokError.ErrorCode ConnectionDropped
            {
                get
                {
                    return global::Java.Lang.Object.GetObject<global::OpenTok.Android.OpentokError.ErrorCode>(_members.StaticFields.GetObjectValue("ConnectionDropped.Lcom/opentok/android/OpentokError$ErrorCode;").Handle, JniHandleOwnership.TransferLocalRef)!;
                }
            }

            /// <summary>
            /// Returns the Java constant ConnectionFailed. The C# property name can be changed
            /// freely, but the string in Register and in the lookup key must keep naming the Java
            /// field ConnectionFailed.
            /// </summary>
            [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "XA generates references to fields of resource types.")]
            // Metadata.xml XPath field reference: path="/api/package[@name='com.opentok.android']/class[@name='OpentokError.ErrorCode']/field[@name='ConnectionFailed']"
            [Register("ConnectionFailed")]
            public static global::OpenTok.Android.OpentokError.ErrorCode ConnectionFailed
            {
                get
                {
                    return global::Java.Lang.Object.GetObject<global::OpenTok.Android.OpentokError.ErrorCode>(_members.StaticFields.GetObjectValue("ConnectionFailed.Lcom/opentok/android/OpentokError$ErrorCode;").Handle, JniHandleOwnership.TransferLocalRef)!;
                }
            }

            /// <summary>
            /// Returns the Java constant ConnectionRefused; ValueOf("ConnectionRefused") reaches
            /// the same Java object through valueOf instead of a field read.
            /// </summary>
            [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "XA generates references to fields of resource types.")]
            // Metadata.xml XPath field reference: path="/api/package[@name='com.opentok.android']/class[@name='OpentokError.ErrorCode']/field[@name='ConnectionRefused']"
            [Register("ConnectionRefused")]
            public static global::OpenTok.Android.OpentokError.ErrorCode ConnectionRefused
            {
                get
                {
                    return global::Java.Lang.Object.GetObject<global::OpenTok.Android.OpentokError.ErrorCode>(_members.StaticFields.GetObjectValue("ConnectionRefused.Lcom/opentok/android/OpentokError$ErrorCode;").Handle, JniHandleOwnership.TransferLocalRef)!;
                }
            }

            /// <summary>
            /// Returns the Java constant ConnectionTimedOut. It is a separate constant from
            /// SessionConnectionTimeout further down, so a check for one does not match the other.
            /// </summary>
            [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "XA generates references to fields of resource types.")]
            // Metadata.xml XPath field reference: path="/api/package[@name='com.opentok.android']/class[@name='OpentokError.ErrorCode']/field[@name='ConnectionTimedOut']"
            [Register("ConnectionTimedOut")]
            public static global::OpenTok.Android.OpentokError.ErrorCode ConnectionTimedOut
            {
                get
                {
                    return global::Java.Lang.Object.GetObject<global::OpenTok.Android.OpentokError.ErrorCode>(_members.StaticFields.GetObjectValue("ConnectionTimedOut.Lcom/opentok/android/OpentokError$ErrorCode;").Handle, JniHandleOwnership.TransferLocalRef)!;
                }
            }

            /// <summary>
            /// Returns the Java constant DecryptionInternalError; its int code is read on demand
            /// with GetErrorCode on the returned object, since this wrapper stores no numbers.
            /// </summary>
            [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "XA generates references to fields of resource types.")]
            // Metadata.xml XPath field reference: path="/api/package[@name='com.opentok.android']/class[@name='OpentokError.ErrorCode']/field[@name='DecryptionInternalError']"
            [Register("DecryptionInternalError")]
            public static global::OpenTok.Android.OpentokError.ErrorCode DecryptionInternalError
            {
                get
                {
                    return global::Java.Lang.Object.GetObject<global::OpenTok.Android.OpentokError.ErrorCode>(_members.StaticFields.GetObjectValue("DecryptionInternalError.Lcom/opentok/android/OpentokError$ErrorCode;").Handle, JniHandleOwnership.TransferLocalRef)!;
                }
            }

            /// <summary>
            /// Returns the Java constant EncryptionInternalError, one of several encryption-related
            /// constants next to DecryptionInternalError, EncryptionSecretMismatch,
            /// EncryptionSecretMissing and InvalidEncryptionSecret, each a distinct Java object.
            /// </summary>
            [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "XA generates references to fields of resource types.")]
            // Metadata.xml XPath field reference: path="/api/package[@name='com.opentok.android']/class[@name='OpentokError.ErrorCode']/field[@name='EncryptionInternalError']"
            [Register("EncryptionInternalError")]
            public static global::OpenTok.Android.OpentokError.ErrorCode EncryptionInternalError
            {
                get
                {
                    return global::Java.Lang.Object.GetObject<global::OpenTok.Android.OpentokError.ErrorCode>(_members.StaticFields.GetObjectValue("EncryptionInternalError.Lcom/opentok/android/OpentokError$ErrorCode;").Handle, JniHandleOwnership.TransferLocalRef)!;
                }
            }

            /// <summary>
            /// Returns the Java constant EncryptionSecretMismatch; a failing lookup, such as the
            /// field not existing in the loaded Java library, raises an exception from this getter
            /// instead of returning null.
            /// </summary>
            [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "XA generates references to fields of resource types.")]
            // Metadata.xml XPath field reference: path="/api/package[@name='com.opentok.android']/class[@name='OpentokError.ErrorCode']/field[@name='EncryptionSecretMismatch']"
            [Register("EncryptionSecretMismatch")]
            public static global::OpenTok.Android.OpentokError.ErrorCode EncryptionSecretMismatch
            {
                get
                {
                    return global::Java.Lang.Object.GetObject<global::OpenTok.Android.OpentokError.ErrorCode>(_members.StaticFields.GetObjectValue("EncryptionSecretMismatch.Lcom/opentok/android/OpentokError$ErrorCode;").Handle, JniHandleOwnership.TransferLocalRef)!;
                }
            }

            /// <summary>
            /// Returns the Java constant EncryptionSecretMissing, read by name through the same
            /// _members table as every other constant in this type.
            /// </summary>
            [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "XA generates references to fields of resource types.")]
            // Metadata.xml XPath field reference: path="/api/package[@name='com.opentok.android']/class[@name='OpentokError.ErrorCode']/field[@name='EncryptionSecretMissing']"
            [Register("EncryptionSecretMissing")]
            public static global::OpenTok.Android.OpentokError.ErrorCode EncryptionSecretMissing
            {
                get
                {
                    return global::Java.Lang.Object.GetObject<global::OpenTok.Android.OpentokError.ErrorCode>(_members.StaticFields.GetObjectValue("EncryptionSecretMissing.Lcom/opentok/android/OpentokError$ErrorCode;").Handle, JniHandleOwnership.TransferLocalRef)!;
                }
            }

            /// <summary>
            /// Returns the Java constant InvalidEncryptionSecret. The members here are ordered
            /// alphabetically, which does not have to match the Java declaration order returned by
            /// Values().
            /// </summary>
            [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "XA generates references to fields of resource types.")]
            // Metadata.xml XPath field reference: path="/api/package[@name='com.opentok.android']/class[@name='OpentokError.ErrorCode']/field[@name='InvalidEncryptionSecret']"
            [Register("InvalidEncryptionSecret")]
            public static global::OpenTok.Android.OpentokError.ErrorCode InvalidEncryptionSecret
            {
                get
                {
                    return global::Java.Lang.Object.GetObject<global::OpenTok.Android.OpentokError.ErrorCode>(_members.StaticFields.GetObjectValue("InvalidEncryptionSecret.Lcom/opentok/android/OpentokError$ErrorCode;").Handle, JniHandleOwnership.TransferLocalRef)!;
                }
            }

            /// <summary>
            /// Returns the Java constant InvalidSessionId. The SuppressMessage attribute only
            /// silences the IL2026 trimming analyzer warning for this member and does not change
            /// what runs.
            /// </summary>
            [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "XA generates references to fields of resource types.")]
            // Metadata.xml XPath field reference: path="/api/package[@name='com.opentok.android']/class[@name='OpentokError.ErrorCode']/field[@name='InvalidSessionId']"
            [Register("InvalidSessionId")]
            public static global::OpenTok.Android.OpentokError.ErrorCode InvalidSessionId
            {
                get
                {
                    return global::Java.Lang.Object.GetObject<global::OpenTok.Android.OpentokError.ErrorCode>(_members.StaticFields.GetObjectValue("InvalidSessionId.Lcom/opentok/android/OpentokError$ErrorCode;").Handle, JniHandleOwnership.TransferLocalRef)!;
                }
            }

            /// <summary>
            /// Returns the Java constant MediaTransformerCustomCallbackNotProvided; the
            /// MediaTransformer constants are distinct from the OpenTokTransformers constants
            /// below, so code matching one group will not catch the other.
            /// </summary>
            [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "XA generates references to fields of resource types.")]
            // Metadata.xml XPath field reference: path="/api/package[@name='com.opentok.android']/class[@name='OpentokError.ErrorCode']/field[@name='MediaTransformerCustomCallbackNotProvided']"
            [Register("MediaTransformerCustomCallbackNotProvided")]
            public static global::OpenTok.Android.OpentokError.ErrorCode MediaTransformerCustomCallbackNotProvided
            {
                get
                {
                    // Each getter runs one JNI static field read plus a wrapper lookup or
                    // allocation, so the cost is per call, not per type load.
                    return global::Java.Lang.Object.GetObject<global::OpenTok.Android.OpentokError.ErrorCode>(_members.StaticFields.GetObjectValue("MediaTransformerCustomCallbackNotProvided.Lcom/opentok/android/OpentokError$ErrorCode;").Handle, JniHandleOwnership.TransferLocalRef)!;
                }
            }

            /// <summary>
            /// Returns the Java constant MediaTransformerInternalError. Like the others it is read
            /// fresh each time, so it stays correct even if the Java class is loaded after this
            /// type.
            /// </summary>
            [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "XA generates references to fields of resource types.")]
            // Metadata.xml XPath field reference: path="/api/package[@name='com.opentok.android']/class[@name='OpentokError.ErrorCode']/field[@name='MediaTransformerInternalError']"
            [Register("MediaTransformerInternalError")]
            public static global::OpenTok.Android.OpentokError.ErrorCode MediaTransformerInternalError
            {
                get
                {
                    return global::Java.Lang.Object.GetObject<global::OpenTok.Android.OpentokError.ErrorCode>(_members.StaticFields.GetObjectValue("MediaTransformerInternalError.Lcom/opentok/android/OpentokError$ErrorCode;").Handle, JniHandleOwnership.TransferLocalRef)!;
                }
            }

            /// <summary>
            /// Returns the Java constant MediaTransformerInvalidType; the Metadata.xml path comment
            /// above names the Java element that binding metadata rules would target for this
            /// member.
            /// </summary>
            [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "XA generates references to fields of resource types.")]
            // Metadata.xml XPath field reference: path="/api/package[@name='com.opentok.android']/class[@name='OpentokError.ErrorCode']/field[@name='MediaTransformerInvalidType']"
            [Register("MediaTransformerInvalidType")]
            public static global::OpenTok.Android.OpentokError.ErrorCode MediaTransformerInvalidType
            {
                get
                {
                    return global::Java.Lang.Object.GetObject<global::OpenTok.Android.OpentokError.ErrorCode>(_members.StaticFields.GetObjectValue("MediaTransformerInvalidType.Lcom/opentok/android/OpentokError$ErrorCode;").Handle, JniHandleOwnership.TransferLocalRef)!;
                }
            }

            /// <summary>
            /// Returns the Java constant MediaTransformerModelNotFound, a separate Java object from
            /// OpenTokTransformersModelFileNotFound even though the names are alike.
            /// </summary>
            [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "XA generates references to fields of resource types.")]
            // Metadata.xml XPath field reference: path="/api/package[@name='com.opentok.android']/class[@name='OpentokError.ErrorCode']/field[@name='MediaTransformerModelNotFound']"
            [Register("MediaTransformerModelNotFound")]
            public static global::OpenTok.Android.OpentokError.ErrorCode MediaTransformerModelNotFound
            {
                get
                {
                    return global::Java.Lang.Object.GetObject<global::OpenTok.Android.OpentokError.ErrorCode>(_members.StaticFields.GetObjectValue("MediaTransformerModelNotFound.Lcom/opentok/android/OpentokError$ErrorCode;").Handle, JniHandleOwnership.TransferLocalRef)!;
                }
            }

            /// <summary>
            /// Returns the Java constant MediaTransformerNameNotProvided; compare with
            /// OpenTokTransformersNameNotProvided, which is a different constant.
            /// </summary>
            [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "XA generates references to fields of resource types.")]
            // Metadata.xml XPath field reference: path="/api/package[@name='com.opentok.android']/class[@name='OpentokError.ErrorCode']/field[@name='MediaTransformerNameNotProvided']"
            [Register("MediaTransformerNameNotProvided")]
            public static global::OpenTok.Android.OpentokError.ErrorCode MediaTransformerNameNotProvided
            {
                get
                {
                    return global::Java.Lang.Object.GetObject<global::OpenTok.Android.OpentokError.ErrorCode>(_members.StaticFields.GetObjectValue("MediaTransformerNameNotProvided.Lcom/opentok/android/OpentokError$ErrorCode;").Handle, JniHandleOwnership.TransferLocalRef)!;
                }
            }

            /// <summary>
            /// Returns the Java constant MediaTransformerOpenTokTransformersLibraryNotLoaded; the
            /// lookup key repeats this full field name, so both strings must change together.
            /// </summary>
            [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "XA generates references to fields of resource types.")]
            // Metadata.xml XPath field reference: path="/api/package[@name='com.opentok.android']/class[@name='OpentokError.ErrorCode']/field[@name='MediaTransformerOpenTokTransformersLibraryNotLoaded']"
            [Register("MediaTransformerOpenTokTransformersLibraryNotLoaded")]
            public static global::OpenTok.Android.OpentokError.ErrorCode MediaTransformerOpenTokTransformersLibraryNotLoaded
            {
                get
                {
                    return global::Java.Lang.Object.GetObject<global::OpenTok.Android.OpentokError.ErrorCode>(_members.StaticFields.GetObjectValue("MediaTransformerOpenTokTransformersLibraryNotLoaded.Lcom/opentok/android/OpentokError$ErrorCode;").Handle, JniHandleOwnership.TransferLocalRef)!;
                }
            }

            /// <summary>
            /// Returns the Java constant MediaTransformerOpenTokTransformersSymbolNotFound,
            /// resolved through the same field-read path as every constant here.
            /// </summary>
            [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "XA generates references to fields of resource types.")]
            // Metadata.xml XPath field reference: path="/api/package[@name='com.opentok.android']/class[@name='OpentokError.ErrorCode']/field[@name='MediaTransformerOpenTokTransformersSymbolNotFound']"
            [Register("MediaTransformerOpenTokTransformersSymbolNotFound")]
            public static global::OpenTok.Android.OpentokError.ErrorCode MediaTransformerOpenTokTransformersSymbolNotFound
            {
                get
                {
                    return global::Java.Lang.Object.GetObject<global::OpenTok.Android.OpentokError.ErrorCode>(_members.StaticFields.GetObjectValue("MediaTransformerOpenTokTransformersSymbolNotFound.Lcom/opentok/android/OpentokError$ErrorCode;").Handle, JniHandleOwnership.TransferLocalRef)!;
                }
            }

            /// <summary>
            /// Returns the Java constant MediaTransformerPropertiesNotProvided; distinct from
            /// OpenTokTransformersPropertiesNotProvided further down.
            /// </summary>
            [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "XA generates references to fields of resource types.")]
            // Metadata.xml XPath field reference: path="/api/package[@name='com.opentok.android']/class[@name='OpentokError.ErrorCode']/field[@name='MediaTransformerPropertiesNotProvided']"
            [Register("MediaTransformerPropertiesNotProvided")]
            public static global::OpenTok.Android.OpentokError.ErrorCode MediaTransformerPropertiesNotProvided
            {
                get
                {
                    return global::Java.Lang.Object.GetObject<global::OpenTok.Android.OpentokError.ErrorCode>(_members.StaticFields.GetObjectValue("MediaTransformerPropertiesNotProvided.Lcom/opentok/android/OpentokError$ErrorCode;").Handle, JniHandleOwnership.TransferLocalRef)!;
                }
            }

            /// <summary>
            /// Returns the Java constant NoMessagingServer. Values() would include it along with
            /// every other constant the Java enum declares, including any with no property in this
            /// file.
            /// </summary>
            [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "XA generates references to fields of resource types.")]
            // Metadata.xml XPath field reference: path="/api/package[@name='com.opentok.android']/class[@name='OpentokError.ErrorCode']/field[@name='NoMessagingServer']"
            [Register("NoMessagingServer")]
            public static global::OpenTok.Android.OpentokError.ErrorCode NoMessagingServer
            {
                get
                {
                    return global::Java.Lang.Object.GetObject<global::OpenTok.Android.OpentokError.ErrorCode>(_members.StaticFields.GetObjectValue("NoMessagingServer.Lcom/opentok/android/OpentokError$ErrorCode;").Handle, JniHandleOwnership.TransferLocalRef)!;
                }
            }

            /// <summary>
            /// Returns the Java constant OpenTokTransformersCustomRadiusPropertyNotProvided, the
            /// first of the OpenTokTransformers group, which runs in alphabetical order to
            /// OpenTokTransformersRadiusPropertyNotProvided.
            /// </summary>
            [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "XA generates references to fields of resource types.")]
            // Metadata.xml XPath field reference: path="/api/package[@name='com.opentok.android']/class[@name='OpentokError.ErrorCode']/field[@name='OpenTokTransformersCustomRadiusPropertyNotProvided']"
            [Register("OpenTokTransformersCustomRadiusPropertyNotProvided")]
            public static global::OpenTok.Android.OpentokError.ErrorCode OpenTokTransformersCustomRadiusPropertyNotProvided
            {
                get
                {
                    return global::Java.Lang.Object.GetObject<global::OpenTok.Android.OpentokError.ErrorCode>(_members.StaticFields.GetObjectValue("OpenTokTransformersCustomRadiusPropertyNotProvided.Lcom/opentok/android/OpentokError$ErrorCode;").Handle, JniHandleOwnership.TransferLocalRef)!;
                }
            }

            /// <summary>
            /// Returns the Java constant OpenTokTransformersImageFilePathNotFound; it and the next
            /// constant differ only by PropertyNotProvided in the name, so copy the key string with
            /// care.
            /// </summary>
            [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "XA generates references to fields of resource types.")]
            // Metadata.xml XPath field reference: path="/api/package[@name='com.opentok.android']/class[@name='OpentokError.ErrorCode']/field[@name='OpenTokTransformersImageFilePathNotFound']"
            [Register("OpenTokTransformersImageFilePathNotFound")]
            public static global::OpenTok.Android.OpentokError.ErrorCode OpenTokTransformersImageFilePathNotFound
            {
                get
                {
                    return global::Java.Lang.Object.GetObject<global::OpenTok.Android.OpentokError.ErrorCode>(_members.StaticFields.GetObjectValue("OpenTokTransformersImageFilePathNotFound.Lcom/opentok/android/OpentokError$ErrorCode;").Handle, JniHandleOwnership.TransferLocalRef)!;
                }
            }

            /// <summary>
            /// Returns the Java constant OpenTokTransformersImageFilePathPropertyNotProvided, read
            /// by its full Java name on each access.
            /// </summary>
            [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "XA generates references to fields of resource types.")]
            // Metadata.xml XPath field reference: path="/api/package[@name='com.opentok.android']/class[@name='OpentokError.ErrorCode']/field[@name='OpenTokTransformersImageFilePathPropertyNotProvided']"
            [Register("OpenTokTransformersImageFilePathPropertyNotProvided")]
            public static global::OpenTok.Android.OpentokError.ErrorCode OpenTokTransformersImageFilePathPropertyNotProvided
            {
                get
                {
                    return global::Java.Lang.Object.GetObject<global::OpenTok.Android.OpentokError.ErrorCode>(_members.StaticFields.GetObjectValue("OpenTokTransformersImageFilePathPropertyNotProvided.Lcom/opentok/android/OpentokError$ErrorCode;").Handle, JniHandleOwnership.TransferLocalRef)!;
                }
            }

            /// <summary>
            /// Returns the Java constant OpenTokTransformersInternalError, separate from
            /// MediaTransformerInternalError, PublisherInternalError, SessionInternalError and
            /// SubscriberInternalError.
            /// </summary>
            [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "XA generates references to fields of resource types.")]
            // Metadata.xml XPath field reference: path="/api/package[@name='com.opentok.android']/class[@name='OpentokError.ErrorCode']/field[@name='OpenTokTransformersInternalError']"
            [Register("OpenTokTransformersInternalError")]
            public static global::OpenTok.Android.OpentokError.ErrorCode OpenTokTransformersInternalError
            {
                get
                {
                    return global::Java.Lang.Object.GetObject<global::OpenTok.Android.OpentokError.ErrorCode>(_members.StaticFields.GetObjectValue("OpenTokTransformersInternalError.Lcom/opentok/android/OpentokError$ErrorCode;").Handle, JniHandleOwnership.TransferLocalRef)!;
                }
            }

            /// <summary>
            /// Returns the Java constant OpenTokTransformersInvalidCustomRadiusProperty, distinct
            /// from OpenTokTransformersInvalidRadiusProperty.
            /// </summary>
            [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "XA generates references to fields of resource types.")]
            // Metadata.xml XPath field reference: path="/api/package[@name='com.opentok.android']/class[@name='OpentokError.ErrorCode']/field[@name='OpenTokTransformersInvalidCustomRadiusProperty']"
            [Register("OpenTokTransformersInvalidCustomRadiusProperty")]
            public static global::OpenTok.Android.OpentokError.ErrorCode OpenTokTransformersInvalidCustomRadiusProperty
            {
                get
                {
                    return global::Java.Lang.Object.GetObject<global::OpenTok.Android.OpentokError.ErrorCode>(_members.StaticFields.GetObjectValue("OpenTokTransformersInvalidCustomRadiusProperty.Lcom/opentok/android/OpentokError$ErrorCode;").Handle, JniHandleOwnership.TransferLocalRef)!;
                }
            }

            /// <summary>
            /// Returns the Java constant OpenTokTransformersInvalidName; FromTypeCode given this
            /// constant's int code would ask Java for the matching constant.
            /// </summary>
            [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "XA generates references to fields of resource types.")]
            // Metadata.xml XPath field reference: path="/api/package[@name='com.opentok.android']/class[@name='OpentokError.ErrorCode']/field[@name='OpenTokTransformersInvalidName']"
            [Register("OpenTokTransformersInvalidName")]
            public static global::OpenTok.Android.OpentokError.ErrorCode OpenTokTransformersInvalidName
            {
                get
                {
                    return global::Java.Lang.Object.GetObject<global::OpenTok.Android.OpentokError.ErrorCode>(_members.StaticFields.GetObjectValue("OpenTokTransformersInvalidName.Lcom/opentok/android/OpentokError$ErrorCode;").Handle, JniHandleOwnership.TransferLocalRef)!;
                }
            }

            /// <summary>
            /// Returns the Java constant OpenTokTransformersInvalidParam, wrapped with
            /// TransferLocalRef like every constant here.
            /// </summary>
            [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "XA generates references to fields of resource types.")]
            // Metadata.xml XPath field reference: path="/api/package[@name='com.opentok.android']/class[@name='OpentokError.ErrorCode']/field[@name='OpenTokTransformersInvalidParam']"
            [Register("OpenTokTransformersInvalidParam")]
            public static global::OpenTok.Android.OpentokError.ErrorCode OpenTokTransformersInvalidParam
            {
                get
                {
                    return global::Java.Lang.Object.GetObject<global::OpenTok.Android.OpentokError.ErrorCode>(_members.StaticFields.GetObjectValue("OpenTokTransformersInvalidParam.Lcom/opentok/android/OpentokError$ErrorCode;").Handle, JniHandleOwnership.TransferLocalRef)!;
                }
            }

            /// <summary>
            /// Returns the Java constant OpenTokTransformersInvalidPropertiesFormat via a static
            /// field read keyed by name and descriptor.
            /// </summary>
            [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "XA generates references to fields of resource types.")]
            // Metadata.xml XPath field reference: path="/api/package[@name='com.opentok.android']/class[@name='OpentokError.ErrorCode']/field[@name='OpenTokTransformersInvalidPropertiesFormat']"
            [Register("OpenTokTransformersInvalidPropertiesFormat")]
            public static global::OpenTok.Android.OpentokError.ErrorCode OpenTokTransformersInvalidPropertiesFormat
            {
                get
                {
                    return global::Java.Lang.Object.GetObject<global::OpenTok.Android.OpentokError.ErrorCode>(_members.StaticFields.GetObjectValue("OpenTokTransformersInvalidPropertiesFormat.Lcom/opentok/android/OpentokError$ErrorCode;").Handle, JniHandleOwnership.TransferLocalRef)!;
                }
            }

            /// <summary>
            /// Returns the Java constant OpenTokTransformersInvalidRadiusProperty; see
            /// OpenTokTransformersInvalidCustomRadiusProperty for the related but separate
            /// constant.
            /// </summary>
            [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "XA generates references to fields of resource types.")]
            // Metadata.xml XPath field reference: path="/api/package[@name='com.opentok.android']/class[@name='OpentokError.ErrorCode']/field[@name='OpenTokTransformersInvalidRadiusProperty']"
            [Register("OpenTokTransformersInvalidRadiusProperty")]
            public static global::OpenTok.Android.OpentokError.ErrorCode OpenTokTransformersInvalidRadiusProperty
            {
                get
                {
                    return global::Java.Lang.Object.GetObject<global::OpenTok.Android.OpentokError.ErrorCode>(_members.StaticFields.GetObjectValue("OpenTokTransformersInvalidRadiusProperty.Lcom/opentok/android/OpentokError$ErrorCode;").Handle, JniHandleOwnership.TransferLocalRef)!;
                }
            }

            /// <summary>
            /// Returns the Java constant OpenTokTransformersMlTransformerInitError; the Ml casing
            /// must match the Java field exactly because JNI field lookup is case-sensitive.
            /// </summary>
            [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "XA generates references to fields of resource types.")]
            // Metadata.xml XPath field reference: path="/api/package[@name='com.opentok.android']/class[@name='OpentokError.ErrorCode']/field[@name='OpenTokTransformersMlTransformerInitError']"
            [Register("OpenTokTransformersMlTransformerInitError")]
            public static global::OpenTok.Android.OpentokError.ErrorCode OpenTokTransformersMlTransformerInitError
            {
                get
                {
                    return global::Java.Lang.Object.GetObject<global::OpenTok.Android.OpentokError.ErrorCode>(_members.StaticFields.GetObjectValue("OpenTokTransformersMlTransformerInitError.Lcom/opentok/android/OpentokError$ErrorCode;").Handle, JniHandleOwnership.TransferLocalRef)!;
                }
            }

            /// <summary>
            /// Returns the Java constant OpenTokTransformersModelFileNotFound, not to be mixed up
            /// with MediaTransformerModelNotFound.
            /// </summary>
            [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "XA generates references to fields of resource types.")]
            // Metadata.xml XPath field reference: path="/api/package[@name='com.opentok.android']/class[@name='OpentokError.ErrorCode']/field[@name='OpenTokTransformersModelFileNotFound']"
            [Register("OpenTokTransformersModelFileNotFound")]
            public static global::OpenTok.Android.OpentokError.ErrorCode OpenTokTransformersModelFileNotFound
            {
                get
                {
                    return global::Java.Lang.Object.GetObject<global::OpenTok.Android.OpentokError.ErrorCode>(_members.StaticFields.GetObjectValue("OpenTokTransformersModelFileNotFound.Lcom/opentok/android/OpentokError$ErrorCode;").Handle, JniHandleOwnership.TransferLocalRef)!;
                }
            }

            /// <summary>
            /// Returns the Java constant OpenTokTransformersNameNotProvided, the
            /// OpenTokTransformers counterpart of MediaTransformerNameNotProvided.
            /// </summary>
            [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "XA generates references to fields of resource types.")]
            // Metadata.xml XPath field reference: path="/api/package[@name='com.opentok.android']/class[@name='OpentokError.ErrorCode']/field[@name='OpenTokTransformersNameNotProvided']"
            [Register("OpenTokTransformersNameNotProvided")]
            public static global::OpenTok.Android.OpentokError.ErrorCode OpenTokTransformersNameNotProvided
            {
                get
                {
                    return global::Java.Lang.Object.GetObject<global::OpenTok.Android.OpentokError.ErrorCode>(_members.StaticFields.GetObjectValue("OpenTokTransformersNameNotProvided.Lcom/opentok/android/OpentokError$ErrorCode;").Handle, JniHandleOwnership.TransferLocalRef)!;
                }
            }

            /// <summary>
            /// Returns the Java constant OpenTokTransformersPropertiesNotProvided, the
            /// OpenTokTransformers counterpart of MediaTransformerPropertiesNotProvided.
            /// </summary>
            [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "XA generates references to fields of resource types.")]
            // Metadata.xml XPath field reference: path="/api/package[@name='com.opentok.android']/class[@name='OpentokError.ErrorCode']/field[@name='OpenTokTransformersPropertiesNotProvided']"
            [Register("OpenTokTransformersPropertiesNotProvided")]
            public static global::OpenTok.Android.OpentokError.ErrorCode OpenTokTransformersPropertiesNotProvided
            {
                get
                {
                    return global::Java.Lang.Object.GetObject<global::OpenTok.Android.OpentokError.ErrorCode>(_members.StaticFields.GetObjectValue("OpenTokTransformersPropertiesNotProvided.Lcom/opentok/android/OpentokError$ErrorCode;").Handle, JniHandleOwnership.TransferLocalRef)!;
                }
            }

            /// <summary>
            /// Returns the Java constant OpenTokTransformersRadiusPropertyNotProvided, the last of
            /// the OpenTokTransformers group in this file.
            /// </summary>
            [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "XA generates references to fields of resource types.")]
            // Metadata.xml XPath field reference: path="/api/package[@name='com.opentok.android']/class[@name='OpentokError.ErrorCode']/field[@name='OpenTokTransformersRadiusPropertyNotProvided']"
            [Register("OpenTokTransformersRadiusPropertyNotProvided")]
            public static global::OpenTok.Android.OpentokError.ErrorCode OpenTokTransformersRadiusPropertyNotProvided
            {
                get
                {
                    return global::Java.Lang.Object.GetObject<global::OpenTok.Android.OpentokError.ErrorCode>(_members.StaticFields.GetObjectValue("OpenTokTransformersRadiusPropertyNotProvided.Lcom/opentok/android/OpentokError$ErrorCode;").Handle, JniHandleOwnership.TransferLocalRef)!;
                }
            }

            /// <summary>
            /// Returns the Java constant P2PSessionMaxParticipants; the name starts with a
            /// digit-bearing prefix but is used as it stands in both the property and the lookup
            /// key.
            /// </summary>
            [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "XA generates references to fields of resource types.")]
            // Metadata.xml XPath field reference: path="/api/package[@name='com.opentok.android']/class[@name='OpentokError.ErrorCode']/field[@name='P2PSessionMaxParticipants']"
            [Register("P2PSessionMaxParticipants")]
            public static global::OpenTok.Android.OpentokError.ErrorCode P2PSessionMaxParticipants
            {
                get
                {
                    return global::Java.Lang.Object.GetObject<global::OpenTok.Android.OpentokError.ErrorCode>(_members.StaticFields.GetObjectValue("P2PSessionMaxParticipants.Lcom/opentok/android/OpentokError$ErrorCode;").Handle, JniHandleOwnership.TransferLocalRef)!;
                }
            }

            /// <summary>
            /// Returns the Java constant PublisherCameraAccessDenied, a different constant from
            /// PublisherCannotAccessCamera and from CameraFailed.
            /// </summary>
            [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "XA generates references to fields of resource types.")]
            // Metadata.xml XPath field reference: path="/api/package[@name='com.opentok.android']/class[@name='OpentokError.ErrorCode']/field[@name='PublisherCameraAccessDenied']"
            [Register("PublisherCameraAccessDenied")]
            public static global::OpenTok.Android.OpentokError.ErrorCode PublisherCameraAccessDenied
            {
                get
                {
                    return global::Java.Lang.Object.GetObject<global::OpenTok.Android.OpentokError.ErrorCode>(_members.StaticFields.GetObjectValue("PublisherCameraAccessDenied.Lcom/opentok/android/OpentokError$ErrorCode;").Handle, JniHandleOwnership.TransferLocalRef)!;
                }
            }

            /// <summary>
            /// Returns the Java constant PublisherCannotAccessCamera; a switch over these wrappers
            /// has to compare objects, since C# switch cannot use these properties as case labels.
            /// </summary>
            [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "XA generates references to fields of resource types.")]
            // Metadata.xml XPath field reference: path="/api/package[@name='com.opentok.android']/class[@name='OpentokError.ErrorCode']/field[@name='PublisherCannotAccessCamera']"
            [Register("PublisherCannotAccessCamera")]
            public static global::OpenTok.Android.OpentokError.ErrorCode PublisherCannotAccessCamera
            {
                get
                {
                    return global::Java.Lang.Object.GetObject<global::OpenTok.Android.OpentokError.ErrorCode>(_members.StaticFields.GetObjectValue("PublisherCannotAccessCamera.Lcom/opentok/android/OpentokError$ErrorCode;").Handle, JniHandleOwnership.TransferLocalRef)!;
                }
            }

            /// <summary>
            /// Returns the Java constant PublisherInternalError, one of the Publisher-prefixed
            /// constants that run through PublisherWebRTCError.
            /// </summary>
            [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "XA generates references to fields of resource types.")]
            // Metadata.xml XPath field reference: path="/api/package[@name='com.opentok.android']/class[@name='OpentokError.ErrorCode']/field[@name='PublisherInternalError']"
            [Register("PublisherInternalError")]
            public static global::OpenTok.Android.OpentokError.ErrorCode PublisherInternalError
            {
                get
                {
                    return global::Java.Lang.Object.GetObject<global::OpenTok.Android.OpentokError.ErrorCode>(_members.StaticFields.GetObjectValue("PublisherInternalError.Lcom/opentok/android/OpentokError$ErrorCode;").Handle, JniHandleOwnership.TransferLocalRef)!;
                }
            }

            /// <summary>
            /// Returns the Java constant PublisherTimeout, separate from ConnectionTimedOut and
            /// SessionConnectionTimeout.
            /// </summary>
            [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "XA generates references to fields of resource types.")]
            // Metadata.xml XPath field reference: path="/api/package[@name='com.opentok.android']/class[@name='OpentokError.ErrorCode']/field[@name='PublisherTimeout']"
            [Register("PublisherTimeout")]
            public static global::OpenTok.Android.OpentokError.ErrorCode PublisherTimeout
            {
                get
                {
                    return global::Java.Lang.Object.GetObject<global::OpenTok.Android.OpentokError.ErrorCode>(_members.StaticFields.GetObjectValue("PublisherTimeout.Lcom/opentok/android/OpentokError$ErrorCode;").Handle, JniHandleOwnership.TransferLocalRef)!;
                }
            }

            /// <summary>
            /// Returns the Java constant PublisherUnableToPublish, read fresh from Java on each
            /// get.
            /// </summary>
            [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "XA generates references to fields of resource types.")]
            // Metadata.xml XPath field reference: path="/api/package[@name='com.opentok.android']/class[@name='OpentokError.ErrorCode']/field[@name='PublisherUnableToPublish']"
            [Register("PublisherUnableToPublish")]
            public static global::OpenTok.Android.OpentokError.ErrorCode PublisherUnableToPublish
            {
                get
                {
                    return global::Java.Lang.Object.GetObject<global::OpenTok.Android.OpentokError.ErrorCode>(_members.StaticFields.GetObjectValue("PublisherUnableToPublish.Lcom/opentok/android/OpentokError$ErrorCode;").Handle, JniHandleOwnership.TransferLocalRef)!;
                }
            }

            /// <summary>
            /// Returns the Java constant PublisherUnexpectedPeerConnectionDisconnection; as with
            /// every long name here, the lookup key must carry the identical spelling.
            /// </summary>
            [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "XA generates references to fields of resource types.")]
            // Metadata.xml XPath field reference: path="/api/package[@name='com.opentok.android']/class[@name='OpentokError.ErrorCode']/field[@name='PublisherUnexpectedPeerConnectionDisconnection']"
            [Register("PublisherUnexpectedPeerConnectionDisconnection")]
            public static global::OpenTok.Android.OpentokError.ErrorCode PublisherUnexpectedPeerConnectionDisconnection
            {
                get
                {
                    return global::Java.Lang.Object.GetObject<global::OpenTok.Android.OpentokError.ErrorCode>(_members.StaticFields.GetObjectValue("PublisherUnexpectedPeerConnectionDisconnection.Lcom/opentok/android/OpentokError$ErrorCode;").Handle, JniHandleOwnership.TransferLocalRef)!;
                }
            }

            /// <summary>
            /// Returns the Java constant PublisherWebRTCError; SubscriberWebRTCError is a separate
            /// constant, so a handler for one does not match the other.
            /// </summary>
            [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "XA generates references to fields of resource types.")]
            // Metadata.xml XPath field reference: path="/api/package[@name='com.opentok.android']/class[@name='OpentokError.ErrorCode']/field[@name='PublisherWebRTCError']"
            [Register("PublisherWebRTCError")]
            public static global::OpenTok.Android.OpentokError.ErrorCode PublisherWebRTCError
            {
                get
                {
                    return global::Java.Lang.Object.GetObject<global::OpenTok.Android.OpentokError.ErrorCode>(_members.StaticFields.GetObjectValue("PublisherWebRTCError.Lcom/opentok/android/OpentokError$ErrorCode;").Handle, JniHandleOwnership.TransferLocalRef)!;
                }
            }

            /// <summary>
            /// Returns the Java constant SessionBlockedCountry, the first of the Session-prefixed
            /// constants, which run through SessionUnexpectedGetSessionInfoResponse.
            /// </summary>
            [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "XA generates references to fields of resource types.")]
            // Metadata.xml XPath field reference: path="/api/package[@name='com.opentok.android']/class[@name='OpentokError.ErrorCode']/field[@name='SessionBlockedCountry']"
            [Register("SessionBlockedCountry")]
            public static global::OpenTok.Android.OpentokError.ErrorCode SessionBlockedCountry
            {
                get
                {
                    return global::Java.Lang.Object.GetObject<global::OpenTok.Android.OpentokError.ErrorCode>(_members.StaticFields.GetObjectValue("SessionBlockedCountry.Lcom/opentok/android/OpentokError$ErrorCode;").Handle, JniHandleOwnership.TransferLocalRef)!;
                }
            }

            /// <summary>
            /// Returns the Java constant SessionConnectionLimitExceeded, distinct from
            /// SubscriberStreamLimitExceeded.
            /// </summary>
            [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "XA generates references to fields of resource types.")]
            // Metadata.xml XPath field reference: path="/api/package[@name='com.opentok.android']/class[@name='OpentokError.ErrorCode']/field[@name='SessionConnectionLimitExceeded']"
            [Register("SessionConnectionLimitExceeded")]
            public static global::OpenTok.Android.OpentokError.ErrorCode SessionConnectionLimitExceeded
            {
                get
                {
                    return global::Java.Lang.Object.GetObject<global::OpenTok.Android.OpentokError.ErrorCode>(_members.StaticFields.GetObjectValue("SessionConnectionLimitExceeded.Lcom/opentok/android/OpentokError$ErrorCode;").Handle, JniHandleOwnership.TransferLocalRef)!;
                }
            }

            /// <summary>
            /// Returns the Java constant SessionConnectionTimeout; note the spelling Timeout here
            /// against TimedOut in ConnectionTimedOut.
            /// </summary>
            [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "XA generates references to fields of resource types.")]
            // Metadata.xml XPath field reference: path="/api/package[@name='com.opentok.android']/class[@name='OpentokError.ErrorCode']/field[@name='SessionConnectionTimeout']"
            [Register("SessionConnectionTimeout")]
            public static global::OpenTok.Android.OpentokError.ErrorCode SessionConnectionTimeout
            {
                get
                {
                    return global::Java.Lang.Object.GetObject<global::OpenTok.Android.OpentokError.ErrorCode>(_members.StaticFields.GetObjectValue("SessionConnectionTimeout.Lcom/opentok/android/OpentokError$ErrorCode;").Handle, JniHandleOwnership.TransferLocalRef)!;
                }
            }

            /// <summary>
            /// Returns the Java constant SessionDisconnected, unrelated at this level to
            /// ConnectionDropped; each is its own Java object.
            /// </summary>
            [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "XA generates references to fields of resource types.")]
            // Metadata.xml XPath field reference: path="/api/package[@name='com.opentok.android']/class[@name='OpentokError.ErrorCode']/field[@name='SessionDisconnected']"
            [Register("SessionDisconnected")]
            public static global::OpenTok.Android.OpentokError.ErrorCode SessionDisconnected
            {
                get
                {
                    return global::Java.Lang.Object.GetObject<global::OpenTok.Android.OpentokError.ErrorCode>(_members.StaticFields.GetObjectValue("SessionDisconnected.Lcom/opentok/android/OpentokError$ErrorCode;").Handle, JniHandleOwnership.TransferLocalRef)!;
                }
            }

            /// <summary>
            /// Returns the Java constant SessionIllegalState, resolved by the same keyed static
            /// field read as the rest.
            /// </summary>
            [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "XA generates references to fields of resource types.")]
            // Metadata.xml XPath field reference: path="/api/package[@name='com.opentok.android']/class[@name='OpentokError.ErrorCode']/field[@name='SessionIllegalState']"
            [Register("SessionIllegalState")]
            public static global::OpenTok.Android.OpentokError.ErrorCode SessionIllegalState
            {
                get
                {
                    return global::Java.Lang.Object.GetObject<global::OpenTok.Android.OpentokError.ErrorCode>(_members.StaticFields.GetObjectValue("SessionIllegalState.Lcom/opentok/android/OpentokError$ErrorCode;").Handle, JniHandleOwnership.TransferLocalRef)!;
                }
            }

            /// <summary>
            /// Returns the Java constant SessionInternalError, one of five InternalError constants
            /// in this type, each with its own prefix.
            /// </summary>
            [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "XA generates references to fields of resource types.")]
            // Metadata.xml XPath field reference: path="/api/package[@name='com.opentok.android']/class[@name='OpentokError.ErrorCode']/field[@name='SessionInternalError']"
            [Register("SessionInternalError")]
            public static global::OpenTok.Android.OpentokError.ErrorCode SessionInternalError
            {
                get
                {
                    return global::Java.Lang.Object.GetObject<global::OpenTok.Android.OpentokError.ErrorCode>(_members.StaticFields.GetObjectValue("SessionInternalError.Lcom/opentok/android/OpentokError$ErrorCode;").Handle, JniHandleOwnership.TransferLocalRef)!;
                }
            }

            /// <summary>
            /// Returns the Java constant SessionInvalidSignalType, separate from
            /// SessionSignalTypeTooLong.
            /// </summary>
            [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "XA generates references to fields of resource types.")]
            // Metadata.xml XPath field reference: path="/api/package[@name='com.opentok.android']/class[@name='OpentokError.ErrorCode']/field[@name='SessionInvalidSignalType']"
            [Register("SessionInvalidSignalType")]
            public static global::OpenTok.Android.OpentokError.ErrorCode SessionInvalidSignalType
            {
                get
                {
                    return global::Java.Lang.Object.GetObject<global::OpenTok.Android.OpentokError.ErrorCode>(_members.StaticFields.GetObjectValue("SessionInvalidSignalType.Lcom/opentok/android/OpentokError$ErrorCode;").Handle, JniHandleOwnership.TransferLocalRef)!;
                }
            }

            /// <summary>
            /// Returns the Java constant SessionNullOrInvalidParameter, obtained by a JNI static
            /// field read on each access.
            /// </summary>
            [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "XA generates references to fields of resource types.")]
            // Metadata.xml XPath field reference: path="/api/package[@name='com.opentok.android']/class[@name='OpentokError.ErrorCode']/field[@name='SessionNullOrInvalidParameter']"
            [Register("SessionNullOrInvalidParameter")]
            public static global::OpenTok.Android.OpentokError.ErrorCode SessionNullOrInvalidParameter
            {
                get
                {
                    return global::Java.Lang.Object.GetObject<global::OpenTok.Android.OpentokError.ErrorCode>(_members.StaticFields.GetObjectValue("SessionNullOrInvalidParameter.Lcom/opentok/android/OpentokError$ErrorCode;").Handle, JniHandleOwnership.TransferLocalRef)!;
                }
            }

            /// <summary>
            /// Returns the Java constant SessionPublisherNotFound, which mirrors
            /// SessionSubscriberNotFound further down but is a distinct constant.
            /// </summary>
            [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "XA generates references to fields of resource types.")]
            // Metadata.xml XPath field reference: path="/api/package[@name='com.opentok.android']/class[@name='OpentokError.ErrorCode']/field[@name='SessionPublisherNotFound']"
            [Register("SessionPublisherNotFound")]
            public static global::OpenTok.Android.OpentokError.ErrorCode SessionPublisherNotFound
            {
                get
                {
                    return global::Java.Lang.Object.GetObject<global::OpenTok.Android.OpentokError.ErrorCode>(_members.StaticFields.GetObjectValue("SessionPublisherNotFound.Lcom/opentok/android/OpentokError$ErrorCode;").Handle, JniHandleOwnership.TransferLocalRef)!;
                }
            }

            /// <summary>
            /// Returns the Java constant SessionSignalDataTooLong, distinct from
            /// SessionSignalTypeTooLong just below.
            /// </summary>
            [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "XA generates references to fields of resource types.")]
            // Metadata.xml XPath field reference: path="/api/package[@name='com.opentok.android']/class[@name='OpentokError.ErrorCode']/field[@name='SessionSignalDataTooLong']"
            [Register("SessionSignalDataTooLong")]
            public static global::OpenTok.Android.OpentokError.ErrorCode SessionSignalDataTooLong
            {
                get
                {
                    return global::Java.Lang.Object.GetObject<global::OpenTok.Android.OpentokError.ErrorCode>(_members.StaticFields.GetObjectValue("SessionSignalDataTooLong.Lcom/opentok/android/OpentokError$ErrorCode;").Handle, JniHandleOwnership.TransferLocalRef)!;
                }
            }

            /// <summary>
            /// Returns the Java constant SessionSignalTypeTooLong; see SessionInvalidSignalType for
            /// the other signal-type constant.
            /// </summary>
            [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "XA generates references to fields of resource types.")]
            // Metadata.xml XPath field reference: path="/api/package[@name='com.opentok.android']/class[@name='OpentokError.ErrorCode']/field[@name='SessionSignalTypeTooLong']"
            [Register("SessionSignalTypeTooLong")]
            public static global::OpenTok.Android.OpentokError.ErrorCode SessionSignalTypeTooLong
            {
                get
                {
                    return global::Java.Lang.Object.GetObject<global::OpenTok.Android.OpentokError.ErrorCode>(_members.StaticFields.GetObjectValue("SessionSignalTypeTooLong.Lcom/opentok/android/OpentokError$ErrorCode;").Handle, JniHandleOwnership.TransferLocalRef)!;
                }
            }

            /// <summary>
            /// Returns the Java constant SessionStateFailed, read by name through
            /// _members.StaticFields.
            /// </summary>
            [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "XA generates references to fields of resource types.")]
            // Metadata.xml XPath field reference: path="/api/package[@name='com.opentok.android']/class[@name='OpentokError.ErrorCode']/field[@name='SessionStateFailed']"
            [Register("SessionStateFailed")]
            public static global::OpenTok.Android.OpentokError.ErrorCode SessionStateFailed
            {
                get
                {
                    return global::Java.Lang.Object.GetObject<global::OpenTok.Android.OpentokError.ErrorCode>(_members.StaticFields.GetObjectValue("SessionStateFailed.Lcom/opentok/android/OpentokError$ErrorCode;").Handle, JniHandleOwnership.TransferLocalRef)!;
                }
            }

            /// <summary>
            /// Returns the Java constant SessionSubscriberNotFound, the Subscriber counterpart of
            /// SessionPublisherNotFound.
            /// </summary>
            [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "XA generates references to fields of resource types.")]
            // Metadata.xml XPath field reference: path="/api/package[@name='com.opentok.android']/class[@name='OpentokError.ErrorCode']/field[@name='SessionSubscriberNotFound']"
            [Register("SessionSubscriberNotFound")]
            public static global::OpenTok.Android.OpentokError.ErrorCode SessionSubscriberNotFound
            {
                get
                {
                    return global::Java.Lang.Object.GetObject<global::OpenTok.Android.OpentokError.ErrorCode>(_members.StaticFields.GetObjectValue("SessionSubscriberNotFound.Lcom/opentok/android/OpentokError$ErrorCode;").Handle, JniHandleOwnership.TransferLocalRef)!;
                }
            }

            /// <summary>
            /// Returns the Java constant SessionUnableToForceMute, wrapped so the wrapper owns the
            /// returned reference.
            /// </summary>
            [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "XA generates references to fields of resource types.")]
            // Metadata.xml XPath field reference: path="/api/package[@name='com.opentok.android']/class[@name='OpentokError.ErrorCode']/field[@name='SessionUnableToForceMute']"
            [Register("SessionUnableToForceMute")]
            public static global::OpenTok.Android.OpentokError.ErrorCode SessionUnableToForceMute
            {
                get
                {
                    return global::Java.Lang.Object.GetObject<global::OpenTok.Android.OpentokError.ErrorCode>(_members.StaticFields.GetObjectValue("SessionUnableToForceMute.Lcom/opentok/android/OpentokError$ErrorCode;").Handle, JniHandleOwnership.TransferLocalRef)!;
                }
            }

            /// <summary>
            /// Returns the Java constant SessionUnexpectedGetSessionInfoResponse, the last
            /// Session-prefixed constant in this file.
            /// </summary>
            [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "XA generates references to fields of resource types.")]
            // Metadata.xml XPath field reference: path="/api/package[@name='com.opentok.android']/class[@name='OpentokError.ErrorCode']/field[@name='SessionUnexpectedGetSessionInfoResponse']"
            [Register("SessionUnexpectedGetSessionInfoResponse")]
            public static global::OpenTok.Android.OpentokError.ErrorCode SessionUnexpectedGetSessionInfoResponse
            {
                get
                {
                    return global::Java.Lang.Object.GetObject<global::OpenTok.Android.OpentokError.ErrorCode>(_members.StaticFields.GetObjectValue("SessionUnexpectedGetSessionInfoResponse.Lcom/opentok/android/OpentokError$ErrorCode;").Handle, JniHandleOwnership.TransferLocalRef)!;
                }
            }

            /// <summary>
            /// Returns the Java constant SubscriberInternalError, the first of the
            /// Subscriber-prefixed constants.
            /// </summary>
            [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "XA generates references to fields of resource types.")]
            // Metadata.xml XPath field reference: path="/api/package[@name='com.opentok.android']/class[@name='OpentokError.ErrorCode']/field[@name='SubscriberInternalError']"
            [Register("SubscriberInternalError")]
            public static global::OpenTok.Android.OpentokError.ErrorCode SubscriberInternalError
            {
                get
                {
                    return global::Java.Lang.Object.GetObject<global::OpenTok.Android.OpentokError.ErrorCode>(_members.StaticFields.GetObjectValue("SubscriberInternalError.Lcom/opentok/android/OpentokError$ErrorCode;").Handle, JniHandleOwnership.TransferLocalRef)!;
                }
            }

            /// <summary>
            /// Returns the Java constant SubscriberServerCannotFindStream, read fresh from Java on
            /// every get.
            /// </summary>
            [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "XA generates references to fields of resource types.")]
            // Metadata.xml XPath field reference: path="/api/package[@name='com.opentok.android']/class[@name='OpentokError.ErrorCode']/field[@name='SubscriberServerCannotFindStream']"
            [Register("SubscriberServerCannotFindStream")]
            public static global::OpenTok.Android.OpentokError.ErrorCode SubscriberServerCannotFindStream
            {
                get
                {
                    return global::Java.Lang.Object.GetObject<global::OpenTok.Android.OpentokError.ErrorCode>(_members.StaticFields.GetObjectValue("SubscriberServerCannotFindStream.Lcom/opentok/android/OpentokError$ErrorCode;").Handle, JniHandleOwnership.TransferLocalRef)!;
                }
            }

            /// <summary>
            /// Returns the Java constant SubscriberStreamLimitExceeded, separate from
            /// SessionConnectionLimitExceeded.
            /// </summary>
            [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "XA generates references to fields of resource types.")]
            // Metadata.xml XPath field reference: path="/api/package[@name='com.opentok.android']/class[@name='OpentokError.ErrorCode']/field[@name='SubscriberStreamLimitExceeded']"
            [Register("SubscriberStreamLimitExceeded")]
            public static global::OpenTok.Android.OpentokError.ErrorCode SubscriberStreamLimitExceeded
            {
                get
                {
                    return global::Java.Lang.Object.GetObject<global::OpenTok.Android.OpentokError.ErrorCode>(_members.StaticFields.GetObjectValue("SubscriberStreamLimitExceeded.Lcom/opentok/android/OpentokError$ErrorCode;").Handle, JniHandleOwnership.TransferLocalRef)!;
                }
            }

            /// <summary>
            /// Returns the Java constant SubscriberWebRTCError, the Subscriber counterpart of
            /// PublisherWebRTCError.
            /// </summary>
            [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "XA generates references to fields of resource types.")]
            // Metadata.xml XPath field reference: path="/api/package[@name='com.opentok.android']/class[@name='OpentokError.ErrorCode']/field[@name='SubscriberWebRTCError']"
            [Register("SubscriberWebRTCError")]
            public static global::OpenTok.Android.OpentokError.ErrorCode SubscriberWebRTCError
            {
                get
                {
                    return global::Java.Lang.Object.GetObject<global::OpenTok.Android.OpentokError.ErrorCode>(_members.StaticFields.GetObjectValue("SubscriberWebRTCError.Lcom/opentok/android/OpentokError$ErrorCode;").Handle, JniHandleOwnership.TransferLocalRef)!;
                }
            }

            /// <summary>
            /// Returns the Java constant UnknownError. Nothing in this wrapper falls back to it:
            /// FromTypeCode passes the int straight to Java and returns whatever Java gives back.
            /// </summary>
            [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "XA generates references to fields of resource types.")]
            // Metadata.xml XPath field reference: path="/api/package[@name='com.opentok.android']/class[@name='OpentokError.ErrorCode']/field[@name='UnknownError']"
            [Register("UnknownError")]
            public static global::OpenTok.Android.OpentokError.ErrorCode UnknownError
            {
                get
                {
                    return global::Java.Lang.Object.GetObject<global::OpenTok.Android.OpentokError.ErrorCode>(_members.StaticFields.GetObjectValue("UnknownError.Lcom/opentok/android/OpentokError$ErrorCode;").Handle, JniHandleOwnership.TransferLocalRef)!;
                }
            }

            /// <summary>
            /// Returns the Java constant UnknownPublisherInstance, distinct from UnknownError and
            /// UnknownSubscriberInstance.
            /// </summary>
            [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "XA generates references to fields of resource types.")]
            // Metadata.xml XPath field reference: path="/api/package[@name='com.opentok.android']/class[@name='OpentokError.ErrorCode']/field[@name='UnknownPublisherInstance']"
            [Register("UnknownPublisherInstance")]
            public static global::OpenTok.Android.OpentokError.ErrorCode UnknownPublisherInstance
            {
                get
                {
                    return global::Java.Lang.Object.GetObject<global::OpenTok.Android.OpentokError.ErrorCode>(_members.StaticFields.GetObjectValue("UnknownPublisherInstance.Lcom/opentok/android/OpentokError$ErrorCode;").Handle, JniHandleOwnership.TransferLocalRef)!;
                }
            }

            /// <summary>
            /// Returns the Java constant UnknownSubscriberInstance, the Subscriber counterpart of
            /// UnknownPublisherInstance.
            /// </summary>
            [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "XA generates references to fields of resource types.")]
            // Metadata.xml XPath field reference: path="/api/package[@name='com.opentok.android']/class[@name='OpentokError.ErrorCode']/field[@name='UnknownSubscriberInstance']"
            [Register("UnknownSubscriberInstance")]
            public static global::OpenTok.Android.OpentokError.ErrorCode UnknownSubscriberInstance
            {
                get
                {
                    return global::Java.Lang.Object.GetObject<global::OpenTok.Android.OpentokError.ErrorCode>(_members.StaticFields.GetObjectValue("UnknownSubscriberInstance.Lcom/opentok/android/OpentokError$ErrorCode;").Handle, JniHandleOwnership.TransferLocalRef)!;
                }
            }

            /// <summary>
            /// Returns the Java constant VideoCaptureFailed, separate from CameraFailed.
            /// </summary>
            [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "XA generates references to fields of resource types.")]
            // Metadata.xml XPath field reference: path="/api/package[@name='com.opentok.android']/class[@name='OpentokError.ErrorCode']/field[@name='VideoCaptureFailed']"
            [Register("VideoCaptureFailed")]
            public static global::OpenTok.Android.OpentokError.ErrorCode VideoCaptureFailed
            {
                get
                {
                    return global::Java.Lang.Object.GetObject<global::OpenTok.Android.OpentokError.ErrorCode>(_members.StaticFields.GetObjectValue("VideoCaptureFailed.Lcom/opentok/android/OpentokError$ErrorCode;").Handle, JniHandleOwnership.TransferLocalRef)!;
                }
            }

            /// <summary>
            /// Returns the Java constant VideoRenderFailed, the last constant property in this
            /// type.
            /// </summary>
            [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "XA generates references to fields of resource types.")]
            // Metadata.xml XPath field reference: path="/api/package[@name='com.opentok.android']/class[@name='OpentokError.ErrorCode']/field[@name='VideoRenderFailed']"
            [Register("VideoRenderFailed")]
            public static global::OpenTok.Android.OpentokError.ErrorCode VideoRenderFailed
            {
                get
                {
                    return global::Java.Lang.Object.GetObject<global::OpenTok.Android.OpentokError.ErrorCode>(_members.StaticFields.GetObjectValue("VideoRenderFailed.Lcom/opentok/android/OpentokError$ErrorCode;").Handle, JniHandleOwnership.TransferLocalRef)!;
                }
            }

            /// <summary>
            /// JNI class handle for OpentokError$ErrorCode taken from the shared peer type; it is
            /// owned by _members, so callers must not delete it.
            /// </summary>
            internal static IntPtr class_ref
            {
                get
                {
                    return _members.JniPeerType.PeerReference.Handle;
                }
            }

            [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "XA may generate special members")]
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
            public override global::Java.Interop.JniPeerMembers JniPeerMembers
            {
                get { return _members; }
            }

            /// <summary>
            /// Returns the same class handle as class_ref for use by the base Java.Lang.Object; for
            /// this sealed type it always names OpentokError$ErrorCode.
            /// </summary>
            [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "XA may generate special members")]
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
            protected override IntPtr ThresholdClass
            {
                get { return _members.JniPeerType.PeerReference.Handle; }
            }

            [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "XA may generate special members")]
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
            protected override global::System.Type ThresholdType
            {
                get { return _members.ManagedPeerType; }
            }

            /// <summary>
            /// Wraps an existing Java reference and is called by GetObject when a getter or method
            /// here returns a constant; internal, so outside code cannot create wrappers directly.
            /// </summary>
            internal ErrorCode(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

            // Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.android']/class[@name='OpentokError.ErrorCode']/method[@name='fromTypeCode' and count(parameter)=1 and parameter[1][@type='int']]"
            [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "XA may generate special members")]
            [Register("fromTypeCode", "(I)Lcom/opentok/android/OpentokError$ErrorCode;", "")]
            public static unsafe global::OpenTok.Android.OpentokError.ErrorCode FromTypeCode(int p0)
            {
                // One JNI argument slot on the stack holds the int; primitives go by value, so
                // unlike ValueOf there is no local reference to free and no try/finally.
                JniArgumentValue* __args = stackalloc JniArgumentValue[1];
                __args[0] = new JniArgumentValue(p0);
                // Calls Java's static fromTypeCode(int). Whatever Java returns or throws for a
                // code it does not know passes through here unchanged.
                var __rm = _members.StaticMethods.InvokeObjectMethod("fromTypeCode.(I)Lcom/opentok/android/OpentokError$ErrorCode;", __args);
                return global::Java.Lang.Object.GetObject<global::OpenTok.Android.OpentokError.ErrorCode>(__rm.Handle, JniHandleOwnership.TransferLocalRef)!;
            }

            // Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.android']/class[@name='OpentokError.ErrorCode']/method[@name='getErrorCode' and count(parameter)=0]"
            [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "XA may generate special members")]
            [Register("getErrorCode", "()I", "")]
            public unsafe int GetErrorCode()
            {
                // Calls Java getErrorCode() on this constant with virtual dispatch and returns the
                // int as is; FromTypeCode takes that int back to a constant.
                int __result = _members.InstanceMethods.InvokeAbstractInt32Method("getErrorCode.()I", this, null);
                return __result;
            }

            // Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.android']/class[@name='OpentokError.ErrorCode']/method[@name='valueOf' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
            [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "XA may generate special members")]
            [Register("valueOf", "(Ljava/lang/String;)Lcom/opentok/android/OpentokError$ErrorCode;", "")]
            public static unsafe global::OpenTok.Android.OpentokError.ErrorCode ValueOf(string p0)
            {
                // Creates a Java string local reference from the managed name, released in the
                // finally block whether or not valueOf succeeds.
                IntPtr native_p0 = global::Android.Runtime.JNIEnv.NewString(p0);
                try
                {
                    JniArgumentValue* __args = stackalloc JniArgumentValue[1];
                    __args[0] = new JniArgumentValue(native_p0);
                    // Calls Java's static valueOf(String); Java's Enum.valueOf throws
                    // IllegalArgumentException for a name that matches no constant, and that
                    // surfaces here instead of a null result.
                    var __rm = _members.StaticMethods.InvokeObjectMethod("valueOf.(Ljava/lang/String;)Lcom/opentok/android/OpentokError$ErrorCode;", __args);
                    return global::Java.Lang.Object.GetObject<global::OpenTok.Android.OpentokError.ErrorCode>(__rm.Handle, JniHandleOwnership.TransferLocalRef)!;
                }
                finally
                {
                    // Frees the temporary Java string; leaving it would hold a local reference
                    // slot until the current JNI frame ends.
                    global::Android.Runtime.JNIEnv.DeleteLocalRef(native_p0);
                }
            }

            // Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.android']/class[@name='OpentokError.ErrorCode']/method[@name='values' and count(parameter)=0]"
            [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "XA may generate special members")]
            [Register("values", "()[Lcom/opentok/android/OpentokError$ErrorCode;", "")]
            public static unsafe global::OpenTok.Android.OpentokError.ErrorCode[]? Values()
            {
                // Calls Java values() and copies the result into a new managed array each time, in
                // Java declaration order; the array's local reference is released by GetArray.
                return (global::OpenTok.Android.OpentokError.ErrorCode[]?)JNIEnv.GetArray(_members.StaticMethods.InvokeObjectMethod("values.()[Lcom/opentok/android/OpentokError$ErrorCode;", null).Handle, JniHandleOwnership.TransferLocalRef, typeof(global::OpenTok.Android.OpentokError.ErrorCode));
            }

            /// <summary>
            /// Per-type member table keyed by the JNI class name; all field reads and method calls
            /// in this type go through it, so its name must match the Register attribute.
            /// </summary>
            static readonly JniPeerMembers _members = new XAPeerMembers("com/opentok/android/OpentokError$ErrorCode", typeof(ErrorCode));
        }
    }
}
