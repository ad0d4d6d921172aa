namespace Galmeria.Cosmos
{
#region ENUMS

/// <summary>
/// Status values returned by BCCMD requests. The numeric values are the wire codes, so do not
/// renumber them.
/// </summary>
public enum BccmdStatus : ushort
{
  OK = 0x00,                /* command processed okay                            */
  NO_SUCH_VARID = 0x01,     /* got SET/GET with unknown VarID                    */
  TOO_BIG = 0x02,           /* incoming CMD too large                            */
  NO_VALUE = 0x03,          /* got SET with no value                             */
  BAD_REQ = 0x04,           /* got unknown command                               */
  NO_ACCESS = 0x05,         /* got GET SET command too high for privilege        */
  READ_ONLY = 0x06,         /* got SET on read-only variable.                    */
  WRITE_ONLY = 0x07,        /* got GET on write-only variable.                   */
  ERROR = 0x08,             /* problem setting this variable                     */
  PERMISSION_DENIED = 0x09,
};

#endregion
}
