namespace Galmeria.Phoenix.GenieViews.Utils
{
	/// <summary>
	/// Represents an object to set information about the proposed and fitted side of an instrument. 
	/// </summary>
	public class InstrumentSideAssignmentInfo
	{

		/// <summary>
		/// Gets or sets the ProposedSide.
		/// </summary>
		/// <value>
		/// <see langword="StrictSide.Left"/> if the instrument was proposed on the left side.  
		/// <see langword="StrictSide.Right"/> if the instrument was proposed on the right side.
		/// <see langword="null"/> if the instrument was not proposed.
		/// </value>
		public StrictSide? ProposedSide { get; set; }


		/// <summary>
		/// Gets value indicating if this instrument was proposed on the left side.
		/// </summary>
		public bool IsProposedOnLeft => ProposedSide == StrictSide.Left;


		/// <summary>
		/// Gets value indicating if this instrument was proposed on the right side.
		/// </summary>
		public bool IsProposedOnRight => ProposedSide == StrictSide.Right;


		/// <summary>
		/// Gets or sets the FittedSide.
		/// </summary>
		/// <value>
		/// <see langword="StrictSide.Left"/> if the instrument is fitted on the left.  
		/// <see langword="StrictSide.Right"/> if the instrument is fitted on the right.
		/// <see langword="null"/> if the instrument is not fitted.
		/// </value>
		public StrictSide? FittedSide { get; set; }


		/// <summary>
		/// Gets or sets the SideWeight.
		/// </summary>
		/// <value>
		/// <c>2</c> if the instrument is assigned the proposed side, is fitted.
		/// <c>1</c> if the instrument is only fitted.
		/// <c>0</c> if the instrument side is not proposed nor fitted.
		/// </value>
		public int SideWeight { get; set; }


		/// <summary>Initializes a new instance of the <see cref="InstrumentSideAssignmentInfo" /> class.</summary>
		public InstrumentSideAssignmentInfo()
		{
		}
	}
}
