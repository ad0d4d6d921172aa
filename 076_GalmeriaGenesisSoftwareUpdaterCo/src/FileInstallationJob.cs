using System.Xml.Serialization;
using System;
using Galmeria.Genesis.SoftwareUpdater.Common.SignVerification;

#pragma warning disable 1591

namespace Galmeria.Genesis.SoftwareUpdater.Common
{
	/// <summary>
	/// FileInstallationJob describes a file to be installed by <see cref="IndependentDataManager"/>
	/// </summary>
	[Serializable]
	[XmlType(AnonymousType = true, Namespace = "http://www.galmeria.com/xml/2012/06/25/updatemanifest.xsd")]
	public class FileInstallationJob : ICloneable
	{
		/// <summary>
		/// Starts empty from the parameterless constructor so XmlSerializer and Equals never see a
		/// null name from that path.
		/// </summary>
		private string fileName;

		/// <summary>
		/// Initializes a new instance of the <see cref="FileInstallationJob"/> class.
		/// </summary>
		public FileInstallationJob()
		{
			fileName = "";
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="FileInstallationJob"/> class.
		/// </summary>
		/// <param name="fileName">Name of the file.</param>
		/// <param name="sign">The current file's signature.</param>
		public FileInstallationJob(string fileName, byte[] sign)
		{
			FileName = fileName;
			Sign = sign;
		}

		/// <summary>
		/// Full name (relative to the product server) of the file to be installed.
		/// </summary>
		/// <value>The name of the file.</value>
		[XmlAttribute]
		public string FileName
		{
			get { return fileName; }
			set { fileName = value; }
		}

		/// <summary>
		/// The current file's signature
		/// </summary>
		/// <value>The sign.</value>
		[XmlElement("Sign")]
		public byte[] Sign
		{
			get;
			set;
		}

		/// <summary>
		/// a partner of Sign, containing the previous file version's signature
		/// </summary>
		/// <value>The sign old.</value>
		[XmlElement("SignOld", IsNullable = false)]
		public byte[] SignOld
		{
			get;
			set;
		}
		/// <summary>
		/// Determines whether the specified <see cref="System.Object" /> is equal to this instance.
		/// </summary>
		/// <param name="obj">The <see cref="System.Object" /> to compare with this instance.</param>
		/// <returns>
		///   <c>true</c> if the specified <see cref="System.Object" /> is equal to this instance; otherwise, <c>false</c>.
		/// </returns>
		public override bool Equals(object obj) {
			// Any other type, or null, is never equal.
			FileInstallationJob b = obj as FileInstallationJob;
			if (b == null)
				return false;

			// Same reference is equal without comparing fields.
			if (base.Equals(obj))
				return true;
			
			// FileName is compared case-sensitively, and a null FileName on this instance throws
			// here.
			return
				(true
				&& FileName.Equals(b.FileName)
				&& SignHelper.CompareBytesArray(Sign, b.Sign)
				&& SignHelper.CompareBytesArray(SignOld, b.SignOld));
		}

		/// <summary>
		/// Returns the hash code for this instance.
		/// </summary>
		/// <returns>
		/// A 32-bit signed integer that is the hash code for this instance.
		/// </returns>
		public override int GetHashCode()
		{
			// SignOld is left out, which is allowed because equal objects still share FileName and
			// Sign. Sign adds a hash of its contents, so equal contents in separate arrays hash
			// alike.
			return HashHelper.CombineHashCodes(new object[] {
				FileName,
				BytesContentHash(Sign),
			});
		}

		private static int BytesContentHash(byte[] bytes)
		{
			int hash = 0;
			if (bytes != null)
			{
				foreach (byte value in bytes)
					hash = unchecked(hash * 31 + value);
			}
			return hash;
		}

		/// <summary>
		/// Returns a <see cref="System.String" /> that represents this instance.
		/// </summary>
		/// <returns>
		/// A <see cref="System.String" /> that represents this instance.
		/// </returns>
		public override string ToString() {
			return FileName;
		}

		#region ICloneable Members

		/// <summary>
		/// Creates a new object that is a copy of the current instance.
		/// </summary>
		/// <returns>
		/// A new object that is a copy of this instance.
		/// </returns>
		public object Clone() {
			// Shallow copy: the clone shares the Sign and SignOld arrays with this instance.
			return this.MemberwiseClone();
		}

		#endregion

	}
}
