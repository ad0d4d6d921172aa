using System.Linq;
using System.IO.Ports;

using Galmeria.Cosmos.Nautilus;

namespace Galmeria.Cosmos
{
    public partial class LunaProtocol : NautilusProtocol 
    {

/*******************************************************************************
 *
 * LUNA Bluetooth and Power Management Telecommands and Telemetry Starts Here 
 * 
 ******************************************************************************/ 
 

        public virtual bool BtControlFSMRequestBoot( out byte Status ) {
           
            // The out values are set before anything else because C# requires every out argument
            // to be assigned before any return, including the early return false below. This
            // default is what the caller sees whenever the exchange or the parse fails.
            Status = 0;                    // Prepare default value for 'Status'.

            // Prepare request opcode array.
            byte[] req =  Opcodes_BtControlFSMRequestBoot;

            // Prepare required response length.
            int resplen = 1;

            // Prepare telecommand data stream.
            ByteStream sreq = new ByteStream( req );

            // Send packet and receive response.
            ByteStream sresp;
            // If SendAndReceive fails, the method returns before parsing and Status stays 0. A
            // Status of 0 therefore cannot tell a failed exchange from a reply that carried 0;
            // only the returned bool can.
            if( !SendAndReceive( sreq, out sresp, req, resplen ) )
                return false;
           
            // Parse response values from response data.
            try {

                // Status is passed back as received and nothing here interprets it. A true return
                // means only that a reply arrived and parsed, not that the device accepted the
                // request. Callers must inspect Status themselves.
                Status = sresp.GetByte();                     // Acquire value for 'Status'.
            }   catch {
            
                // The bare catch turns any exception thrown while parsing into a plain false. The
                // caller gets no exception and no reason, so a short reply and a bad field look
                // the same from outside.
                return false;           // Failed parsing response.
            }

            // Success.
            return true;
        }

        
        /// <summary>
        /// Same exchange shape as BtControlFSMRequestBoot with its own opcode: no request payload
        /// and a one-byte Status reply.
        /// </summary>
        public virtual bool BtControlFSMIsIdle( out byte Status ) {
           
            Status = 0;                    // Prepare default value for 'Status'.

            // Prepare request opcode array.
            byte[] req =  Opcodes_BtControlFSMIsIdle;

            // Prepare required response length.
            int resplen = 1;

            // Prepare telecommand data stream.
            ByteStream sreq = new ByteStream( req );

            // Send packet and receive response.
            ByteStream sresp;
            if( !SendAndReceive( sreq, out sresp, req, resplen ) )
                return false;
           
            // Parse response values from response data.
            try {

                Status = sresp.GetByte();                     // Acquire value for 'Status'.
            }   catch {
            
                return false;           // Failed parsing response.
            }

            // Success.
            return true;
        }

        
        /// <summary>
        /// No request payload; the reply is one Status byte returned unexamined.
        /// </summary>
        public virtual bool BtControlFSMOn( out byte Status ) {
           
            Status = 0;                    // Prepare default value for 'Status'.

            // Prepare request opcode array.
            byte[] req =  Opcodes_BtControlFSMOn;

            // Prepare required response length.
            int resplen = 1;

            // Prepare telecommand data stream.
            ByteStream sreq = new ByteStream( req );

            // Send packet and receive response.
            ByteStream sresp;
            if( !SendAndReceive( sreq, out sresp, req, resplen ) )
                return false;
           
            // Parse response values from response data.
            try {

                Status = sresp.GetByte();                     // Acquire value for 'Status'.
            }   catch {
            
                return false;           // Failed parsing response.
            }

            // Success.
            return true;
        }

        
        /// <summary>
        /// No request payload; the reply is one Status byte returned unexamined.
        /// </summary>
        public virtual bool BtControlFSMOff( out byte Status ) {
           
            Status = 0;                    // Prepare default value for 'Status'.

            // Prepare request opcode array.
            byte[] req =  Opcodes_BtControlFSMOff;

            // Prepare required response length.
            int resplen = 1;

            // Prepare telecommand data stream.
            ByteStream sreq = new ByteStream( req );

            // Send packet and receive response.
            ByteStream sresp;
            if( !SendAndReceive( sreq, out sresp, req, resplen ) )
                return false;
           
            // Parse response values from response data.
            try {

                Status = sresp.GetByte();                     // Acquire value for 'Status'.
            }   catch {
            
                return false;           // Failed parsing response.
            }

            // Success.
            return true;
        }

        
        /// <summary>
        /// No request payload; the reply is one Status byte. Any meaning of on or off lies in that
        /// byte, which this method does not interpret.
        /// </summary>
        public virtual bool BtControlFSMIsOn( out byte Status ) {
           
            Status = 0;                    // Prepare default value for 'Status'.

            // Prepare request opcode array.
            byte[] req =  Opcodes_BtControlFSMIsOn;

            // Prepare required response length.
            int resplen = 1;

            // Prepare telecommand data stream.
            ByteStream sreq = new ByteStream( req );

            // Send packet and receive response.
            ByteStream sresp;
            if( !SendAndReceive( sreq, out sresp, req, resplen ) )
                return false;
           
            // Parse response values from response data.
            try {

                Status = sresp.GetByte();                     // Acquire value for 'Status'.
            }   catch {
            
                return false;           // Failed parsing response.
            }

            // Success.
            return true;
        }

        
        public virtual bool BtControlFSMPairing( out byte Status ) {
           
            Status = 0;                    // Prepare default value for 'Status'.

            // Prepare request opcode array.
            byte[] req =  Opcodes_BtControlFSMPairing;

            // Prepare required response length.
            int resplen = 1;

            // Prepare telecommand data stream.
            ByteStream sreq = new ByteStream( req );

            // Send packet and receive response.
            ByteStream sresp;
            if( !SendAndReceive( sreq, out sresp, req, resplen ) )
                return false;
           
            // Parse response values from response data.
            try {

                Status = sresp.GetByte();                     // Acquire value for 'Status'.
            }   catch {
            
                return false;           // Failed parsing response.
            }

            // Success.
            return true;
        }

        
        /// <summary>
        /// No request payload; the reply is one Status byte. This differs from
        /// BtControlFSMClearPairing, which sends an address and reads no reply payload.
        /// </summary>
        public virtual bool BtControlFSMClearPairings( out byte Status ) {
           
            Status = 0;                    // Prepare default value for 'Status'.

            // Prepare request opcode array.
            byte[] req =  Opcodes_BtControlFSMClearPairings;

            // Prepare required response length.
            int resplen = 1;

            // Prepare telecommand data stream.
            ByteStream sreq = new ByteStream( req );

            // Send packet and receive response.
            ByteStream sresp;
            if( !SendAndReceive( sreq, out sresp, req, resplen ) )
                return false;
           
            // Parse response values from response data.
            try {

                Status = sresp.GetByte();                     // Acquire value for 'Status'.
            }   catch {
            
                return false;           // Failed parsing response.
            }

            // Success.
            return true;
        }

        
        /// <summary>
        /// Command is appended after the opcode as a single byte. Any byte value is sent without a
        /// range check.
        /// </summary>
        public virtual bool BtControlFSMConfigure( byte Command, out byte Status ) {
           
            Status = 0;                    // Prepare default value for 'Status'.

            // Prepare request opcode array.
            byte[] req =  Opcodes_BtControlFSMConfigure;

            // Prepare required response length.
            int resplen = 1;

            // Prepare telecommand data stream.
            ByteStream sreq = new ByteStream( req );

            // Insert additional telecommand data.
            sreq.Put( (byte) Command );

            // Send packet and receive response.
            ByteStream sresp;
            if( !SendAndReceive( sreq, out sresp, req, resplen ) )
                return false;
           
            // Parse response values from response data.
            try {

                Status = sresp.GetByte();                     // Acquire value for 'Status'.
            }   catch {
            
                return false;           // Failed parsing response.
            }

            // Success.
            return true;
        }

        
        /// <summary>
        /// With resplen 0 no payload is read, so true comes only from SendAndReceive and sresp is
        /// never looked at. Addr is put as a 12-character field after the opcode. Nothing here
        /// checks Addr's length.
        /// </summary>
        public virtual bool BtControlFSMClearPairing( char[] Addr ) {
            
            // Prepare request opcode array.
            byte[] req =  Opcodes_BtControlFSMClearPairing;

            // Prepare required response length.
            int resplen = 0;


            // Prepare telecommand data stream.
            ByteStream sreq = new ByteStream( req );

            // Insert additional telecommand data.
            sreq.Put( (char[]) Addr, 12 );

            // Send packet and receive response.
            ByteStream sresp;
            if( !SendAndReceive( sreq, out sresp, req, resplen ) )
                return false;
                       
            // Success.
            return true;
        }

        
/*******************************************************************************
 *
 * Cosmos Common Telecommands and Telemetry Starts Here 
 * 
 ******************************************************************************/


        public virtual bool InfoPing() {
                       
            // Prepare request opcode array.
            byte[] req =  Opcodes_InfoPing;

            // Prepare required response length.
            int resplen = 0;

            // Prepare telecommand data stream. 
            ByteStream sreq = new ByteStream( req );

            // Send packet and receive response.
            ByteStream sresp;
            // resplen is 0, so the reply carries nothing to parse. Success depends solely on the
            // exchange itself.
            if( !SendAndReceive( sreq, out sresp, req, resplen ) )
                return false;
                       
            // Success.
            return true;
        }


        /// <summary>
        /// Both resplen and the GetChar count below are 16, because the reply is one fixed
        /// 16-character field. They must change together.
        /// </summary>
        public virtual bool InfoVendor( out char[] VendorName ) {

            // On any false return VendorName stays null, not an empty array, so check the bool
            // before using it.
            VendorName = null;                    // Prepare default value for 'VendorName'.

            // Prepare request opcode array.
            byte[] req =  Opcodes_InfoVendor;

            // Prepare required response length.
            int resplen = 16;

            // Prepare telecommand data stream. 
            ByteStream sreq = new ByteStream( req );

            // Send packet and receive response.
            ByteStream sresp;
            if( !SendAndReceive( sreq, out sresp, req, resplen ) )
                return false;
           
            // Parse response values from response data.
            try {

                VendorName = sresp.GetChar( 16 );             // Acquire value for 'VendorName'.
            }   catch {
            
                return false;           // Failed parsing response.
            }

            // Success.
            return true;
        }


        /// <summary>
        /// Same fixed 16-character layout as InfoVendor. ProductName stays null when the call
        /// fails.
        /// </summary>
        public virtual bool InfoProduct( out char[] ProductName ) {

            ProductName =  null;                    // Prepare default value for 'ProductName'.

            // Prepare request opcode array.
            byte[] req =  Opcodes_InfoProduct;

            // Prepare required response length.
            int resplen = 16;

            // Prepare telecommand data stream. 
            ByteStream sreq = new ByteStream( req );

            // Send packet and receive response.
            ByteStream sresp;
            if( !SendAndReceive( sreq, out sresp, req, resplen ) )
                return false;
            
            // Parse response values from response data.
            try {

                ProductName = sresp.GetChar( 16 );            // Acquire value for 'ProductName'.
            }   catch {
            
                return false;           // Failed parsing response.
            }

            // Success.
            return true;
        }


        /// <summary>
        /// Four single-byte fields make up the reply, so resplen is 4, read in the order Mode,
        /// Major, Minor, Build.
        /// </summary>
        public virtual bool InfoVersion( out byte Mode, out byte Major, out byte Minor, out byte Build ) {

            Mode = 0;                    // Prepare default value for 'Mode'.
            Major = 0;                    // Prepare default value for 'Major'.
            Minor = 0;                    // Prepare default value for 'Minor'.
            Build = 0;                    // Prepare default value for 'Build'.

            // Prepare request opcode array.
            byte[] req =  Opcodes_InfoVersion;

            // Prepare required response length.
            int resplen = 4;

            // Prepare telecommand data stream. 
            ByteStream sreq = new ByteStream( req );

            // Send packet and receive response.
            ByteStream sresp;
            if( !SendAndReceive( sreq, out sresp, req, resplen ) )
                return false;
           
            // Parse response values from response data.
            try {

                Mode = sresp.GetByte();                       // Acquire value for 'Mode'.

                Major = sresp.GetByte();                      // Acquire value for 'Major'.

                Minor = sresp.GetByte();                      // Acquire value for 'Minor'.

                Build = sresp.GetByte();                      // Acquire value for 'Build'.
            }   catch {
            
                // Any of the four reads can throw and land here after the earlier reads have
                // already been stored. On false, Mode or Major can hold values taken from the
                // reply while the later outputs keep their zero defaults. Callers should ignore
                // every output whenever the method returns false, not only the ones still at zero.
                return false;           // Failed parsing response.
            }

            // Success.
            return true;
        }


        /// <summary>
        /// The reply is one 32-character field. resplen and the GetChar count must stay equal.
        /// </summary>
        public virtual bool InfoBoard( out char[] BoardName ) {

            BoardName = null;                    // Prepare default value for 'BoardName'.

            // Prepare request opcode array.
            byte[] req =  Opcodes_InfoBoard;

            // Prepare required response length.
            int resplen = 32;

            // Prepare telecommand data stream. 
            ByteStream sreq = new ByteStream( req );

            // Send packet and receive response.
            ByteStream sresp;
            if( !SendAndReceive( sreq, out sresp, req, resplen ) )
                return false;
           
            // Parse response values from response data.
            try {

                BoardName = sresp.GetChar( 32 );              // Acquire value for 'BoardName'.
            }   catch {
            
                return false;           // Failed parsing response.
            }

            // Success.
            return true;
        }


        /// <summary>
        /// Id comes back as 16 raw bytes, the same width InfoWriteUniqueId sends.
        /// </summary>
        public virtual bool InfoReadUniqueId( out byte[] Id ) {

            Id = null;                    // Prepare default value for 'Id'.

            // Prepare request opcode array.
            byte[] req =  Opcodes_InfoReadUniqueId;

            // Prepare required response length.
            int resplen = 16;

            // Prepare telecommand data stream. 
            ByteStream sreq = new ByteStream( req );

            // Send packet and receive response.
            ByteStream sresp;
            if( !SendAndReceive( sreq, out sresp, req, resplen ) )
                return false;
           
            // Parse response values from response data.
            try {

                Id = sresp.GetByte( 16 );                     // Acquire value for 'Id'.
            }   catch {
            
                return false;           // Failed parsing response.
            }

            // Success.
            return true;
        }


        /// <summary>
        /// Id is put with a width of 16, matching what InfoReadUniqueId returns, so a value read
        /// there can be written back here. Nothing here checks Id's length.
        /// </summary>
        public virtual bool InfoWriteUniqueId( byte[] Id, out byte Status ) {

            Status = 0;                    // Prepare default value for 'Status'.

            // Prepare request opcode array.
            byte[] req =  Opcodes_InfoWriteUniqueId;

            // Prepare required response length.
            int resplen = 1;

            // Prepare telecommand data stream. 
            ByteStream sreq = new ByteStream( req );

            // Insert additional telecommand data.
            sreq.Put( (byte[]) Id, 16 );

            // Send packet and receive response.
            ByteStream sresp;
            if( !SendAndReceive( sreq, out sresp, req, resplen ) )
                return false;
           
            // Parse response values from response data.
            try {

                Status = sresp.GetByte();                     // Acquire value for 'Status'.
            }   catch {
            
                return false;           // Failed parsing response.
            }

            // Success.
            return true;
        }


        /// <summary>
        /// Same 32-character layout as InfoBoard. Name stays null on failure.
        /// </summary>
        public virtual bool InfoName( out char[] Name ) {

            Name = null;                    // Prepare default value for 'Name'.

            // Prepare request opcode array.
            byte[] req =  Opcodes_InfoName;

            // Prepare required response length.
            int resplen = 32;

            // Prepare telecommand data stream. 
            ByteStream sreq = new ByteStream( req );

            // Send packet and receive response.
            ByteStream sresp;
            if( !SendAndReceive( sreq, out sresp, req, resplen ) )
                return false;
           
            // Parse response values from response data.
            try {

                Name = sresp.GetChar( 32 );                   // Acquire value for 'Name'.
            }   catch {
            
                return false;           // Failed parsing response.
            }

            // Success.
            return true;
        }


        /// <summary>
        /// Three single bytes, read as Nautilus, Major and Minor, give resplen 3.
        /// </summary>
        public virtual bool InfoProtocolVersion( out byte Nautilus, out byte Major, out byte Minor ) {

            Nautilus = 0;                    // Prepare default value for 'Nautilus'.
            Major = 0;                    // Prepare default value for 'Major'.
            Minor = 0;                    // Prepare default value for 'Minor'.

            // Prepare request opcode array.
            byte[] req =  Opcodes_InfoProtocolVersion;

            // Prepare required response length.
            int resplen = 3;

            // Prepare telecommand data stream. 
            ByteStream sreq = new ByteStream( req );

            // Send packet and receive response.
            ByteStream sresp;
            if( !SendAndReceive( sreq, out sresp, req, resplen ) )
                return false;
           
            // Parse response values from response data.
            try {

                Nautilus = sresp.GetByte();                   // Acquire value for 'Nautilus'.

                Major = sresp.GetByte();                      // Acquire value for 'Major'.

                Minor = sresp.GetByte();                      // Acquire value for 'Minor'.
            }   catch {
            
                return false;           // Failed parsing response.
            }

            // Success.
            return true;
        }


        /// <summary>
        /// Unlike InfoVersion there is no Mode byte, so the reply is three bytes, Major, Minor and
        /// Build, and resplen is 3 rather than 4.
        /// </summary>
        public virtual bool InfoBootloaderVersion( out byte Major, out byte Minor, out byte Build ) {

            Major = 0;                    // Prepare default value for 'Major'.
            Minor = 0;                    // Prepare default value for 'Minor'.
            Build = 0;                    // Prepare default value for 'Build'.

            // Prepare request opcode array.
            byte[] req =  Opcodes_InfoBootloaderVersion;

            // Prepare required response length.
            int resplen = 3;

            // Prepare telecommand data stream. 
            ByteStream sreq = new ByteStream( req );

            // Send packet and receive response.
            ByteStream sresp;
            if( !SendAndReceive( sreq, out sresp, req, resplen ) )
                return false;
           
            // Parse response values from response data.
            try {

                Major = sresp.GetByte();                      // Acquire value for 'Major'.

                Minor = sresp.GetByte();                      // Acquire value for 'Minor'.

                Build = sresp.GetByte();                      // Acquire value for 'Build'.
            }   catch {
            
                return false;           // Failed parsing response.
            }

            // Success.
            return true;
        }


        /// <summary>
        /// The reply holds four fixed-width text fields read by position, 16 + 16 + 16 + 32 = 80
        /// characters, in the order Id, Date, Time, Description. Nothing separates one field from
        /// the next except these counts.
        /// </summary>
        public virtual bool InfoBuild( out char[] Id, out char[] Date, out char[] Time, out char[] Description ) {

            Id = null;                    // Prepare default value for 'Id'.
            Date = null;                    // Prepare default value for 'Date'.
            Time = null;                    // Prepare default value for 'Time'.
            Description = null;                    // Prepare default value for 'Description'.

            // Prepare request opcode array.
            byte[] req =  Opcodes_InfoBuild;

            // Prepare required response length.
            int resplen = LengthRecv_InfoBuild;

            // Prepare telecommand data stream. 
            ByteStream sreq = new ByteStream( req );

            // Send packet and receive response.
            ByteStream sresp;
            if( !SendAndReceive( sreq, out sresp, req, resplen ) )
                return false;
           
            // Parse response values from response data.
            try {

                Id = sresp.GetChar( 16 );                     // Acquire value for 'Id'.

                Date = sresp.GetChar( 16 );                   // Acquire value for 'Date'.

                Time = sresp.GetChar( 16 );                   // Acquire value for 'Time'.

                // Description is 32 wide, twice the other three. Making it 16 would drop half of
                // it and leave the remaining reply bytes unread.
                Description = sresp.GetChar( 32 );            // Acquire value for 'Description'.
            }   catch {
            
                return false;           // Failed parsing response.
            }

            // Success.
            return true;
        }

        
/*******************************************************************************
 *
 * Bootloader Subsystem Telecommands and Telemetry Starts Here 
 * 
 ******************************************************************************/


        public virtual bool BootReset( out byte Status ) {
           
            Status = 0;                    // Prepare default value for 'Status'.

            // Prepare request opcode array.
            byte[] req =  Opcodes_BootReset;

            // Prepare required response length.
            int resplen = 1;

            // Prepare telecommand data stream.
            ByteStream sreq = new ByteStream( req );

            // Send packet and receive response.
            ByteStream sresp;
            if( !SendAndReceive( sreq, out sresp, req, resplen ) )
                return false;
           
            // Parse response values from response data.
            try {

                Status = sresp.GetByte();                     // Acquire value for 'Status'.
            }   catch {
            
                return false;           // Failed parsing response.
            }

            // Success.
            return true;
        }


        /// <summary>
        /// Mode is sent as one byte after the opcode. BootVerifyImage uses the same single-byte
        /// request with its own opcode.
        /// </summary>
        public virtual bool BootRunImage( byte Mode, out byte Status ) {
           
            Status = 0;                    // Prepare default value for 'Status'.

            // Prepare request opcode array.
            byte[] req =  Opcodes_BootRunImage;

            // Prepare required response length.
            int resplen = 1;

            // Prepare telecommand data stream.
            ByteStream sreq = new ByteStream( req );

            // Insert additional telecommand data.
            sreq.Put( (byte) Mode );

            // Send packet and receive response.
            ByteStream sresp;
            if( !SendAndReceive( sreq, out sresp, req, resplen ) )
                return false;
           
            // Parse response values from response data.
            try {

                Status = sresp.GetByte();                     // Acquire value for 'Status'.
            }   catch {
            
                return false;           // Failed parsing response.
            }

            // Success.
            return true;
        }


        public virtual bool BootVerifyImage( byte Mode, out byte Status ) {
           
            Status = 0;                    // Prepare default value for 'Status'.

            // Prepare request opcode array.
            byte[] req =  Opcodes_BootVerifyImage;

            // Prepare required response length.
            int resplen = 1;

            // Prepare telecommand data stream.
            ByteStream sreq = new ByteStream( req );

            // Insert additional telecommand data.
            sreq.Put( (byte) Mode );

            // Send packet and receive response.
            ByteStream sresp;
            if( !SendAndReceive( sreq, out sresp, req, resplen ) )
                return false;
           
            // Parse response values from response data.
            try {

                Status = sresp.GetByte();                     // Acquire value for 'Status'.
            }   catch {
            
                return false;           // Failed parsing response.
            }

            // Success.
            return true;
        }


        /// <summary>
        /// Address goes out as one uint after the opcode. BootVerifyAddress uses the same layout
        /// with its own opcode.
        /// </summary>
        public virtual bool BootRunAddress( uint Address, out byte Status ) {
           
            Status = 0;                    // Prepare default value for 'Status'.

            // Prepare request opcode array.
            byte[] req =  Opcodes_BootRunAddress;

            // Prepare required response length.
            int resplen = 1;

            // Prepare telecommand data stream.
            ByteStream sreq = new ByteStream( req );

            // Insert additional telecommand data.
            sreq.Put( (uint) Address );

            // Send packet and receive response.
            ByteStream sresp;
            if( !SendAndReceive( sreq, out sresp, req, resplen ) )
                return false;
           
            // Parse response values from response data.
            try {

                Status = sresp.GetByte();                     // Acquire value for 'Status'.
            }   catch {
            
                return false;           // Failed parsing response.
            }

            // Success.
            return true;
        }


        public virtual bool BootVerifyAddress( uint Address, out byte Status ) {
           
            Status = 0;                    // Prepare default value for 'Status'.

            // Prepare request opcode array.
            byte[] req =  Opcodes_BootVerifyAddress;

            // Prepare required response length.
            int resplen = 1;

            // Prepare telecommand data stream.
            ByteStream sreq = new ByteStream( req );

            // Insert additional telecommand data.
            sreq.Put( (uint) Address );

            // Send packet and receive response.
            ByteStream sresp;
            if( !SendAndReceive( sreq, out sresp, req, resplen ) )
                return false;
           
            // Parse response values from response data.
            try {

                Status = sresp.GetByte();                     // Acquire value for 'Status'.
            }   catch {
            
                return false;           // Failed parsing response.
            }

            // Success.
            return true;
        }


        /// <summary>
        /// Reply layout, in read order: BootIndex as a uint, 12 uint Executables, BackdoorEnabled,
        /// Status. At the four bytes per uint implied by FlashPageInfo's 12-byte reply, the parse
        /// below consumes 4 + 48 + 1 + 1 = 54 bytes from sresp.
        /// </summary>
        public virtual bool BootReadBootFlags( out uint BootIndex, out uint[] Executables, out byte BackdoorEnabled, out byte Status ) {

            BootIndex = 0;                    // Prepare default value for 'BootIndex'.
            Executables = null;                    // Prepare default value for 'Executables'.
            BackdoorEnabled = 0;                    // Prepare default value for 'BackdoorEnabled'.
            Status = 0;                    // Prepare default value for 'Status'.

            // Prepare request opcode array.
            byte[] req =  Opcodes_BootReadBootFlags;

            // Prepare required response length.
            int resplen = LengthRecv_BootReadBootFlags;

            // Prepare telecommand data stream. 
            ByteStream sreq = new ByteStream( req );

            // Send packet and receive response.
            ByteStream sresp;
            if( !SendAndReceive( sreq, out sresp, req, resplen ) )
                return false;
           
            // Parse response values from response data.
            try {

                BootIndex = sresp.GetUInt();                 // Acquire value for 'BootIndex'.

                Executables = sresp.GetUInt( 12 );            // Acquire value for 'Executables'.

                BackdoorEnabled = sresp.GetByte();            // Acquire value for 'BackdoorEnabled'.

                Status = sresp.GetByte();                     // Acquire value for 'Status'.
            }   catch {
            
                return false;           // Failed parsing response.
            }

            // Success.
            return true;
        }


        /// <summary>
        /// The request follows the read layout of BootReadBootFlags minus its trailing Status:
        /// BootIndex, then 12 Executables, then BackdoorEnabled. Because both sides use the same
        /// order and the same 12-entry width, values obtained from a read can be passed straight
        /// back here.
        /// </summary>
        public virtual bool BootWriteBootFlags( uint BootIndex, uint[] Executables, byte BackdoorEnabled, 
                                                out byte Status ) {
           
            Status = 0;                    // Prepare default value for 'Status'.

            // Prepare request opcode array.
            byte[] req =  Opcodes_BootWriteBootFlags;

            // Prepare required response length.
            int resplen = 1;

            // Prepare telecommand data stream.
            ByteStream sreq = new ByteStream( req );

            // Insert additional telecommand data.
            sreq.Put( (uint) BootIndex );

            // The 12 is the element count given to Put for this field. It is the same count
            // BootReadBootFlags passes to GetUInt when reading Executables back, so the two must
            // change together.
            sreq.Put( (uint[]) Executables, 12 );

            // BackdoorEnabled comes after Executables, so its position in the request depends on
            // the width used for Executables above.
            sreq.Put( (byte) BackdoorEnabled );

            // Send packet and receive response.
            ByteStream sresp;
            if( !SendAndReceive( sreq, out sresp, req, resplen ) )
                return false;
            
            // Parse response values from response data.
            try {

                Status = sresp.GetByte();                     // Acquire value for 'Status'.
            }   catch {
            
                return false;           // Failed parsing response.
            }

            // Success.
            return true;
        }


        /// <summary>
        /// The request is the Mode byte followed by Args as a 230-character field.
        /// </summary>
        public virtual bool BootRunImageArgs( byte Mode, char[] Args, out byte Status ) {
           
            Status = 0;                    // Prepare default value for 'Status'.

            // Prepare request opcode array.
            byte[] req =  Opcodes_BootRunImageArgs;

            // Prepare required response length.
            int resplen = 1;

            // Prepare telecommand data stream.
            ByteStream sreq = new ByteStream( req );

            // Insert additional telecommand data.
            sreq.Put( (byte) Mode );

            // 230 is the element count passed to Put for Args. No length check on Args happens in
            // this method.
            sreq.Put( (char[]) Args, 230 );

            // Send packet and receive response.
            ByteStream sresp;
            if( !SendAndReceive( sreq, out sresp, req, resplen ) )
                return false;
           
            // Parse response values from response data.
            try {

                Status = sresp.GetByte();                     // Acquire value for 'Status'.
            }   catch {
            
                return false;           // Failed parsing response.
            }

            // Success.
            return true;
        }


        
/*******************************************************************************
 *
 * Button Subsystem Telecommands and Telemetry Starts Here 
 * 
 ******************************************************************************/


        public virtual bool ButtonCount( out uint Count ) {

            // Count is a uint, the same width as the Id taken by ButtonGet and ButtonSet.
            Count = 0;                    // Prepare default value for 'Count'.

            // Prepare request opcode array.
            byte[] req =  Opcodes_ButtonCount;

            // Prepare required response length.
            int resplen = 4;

            // Prepare telecommand data stream. 
            ByteStream sreq = new ByteStream( req );

            // Send packet and receive response.
            ByteStream sresp;
            if( !SendAndReceive( sreq, out sresp, req, resplen ) )
                return false;
           
            // Parse response values from response data.
            try {

                Count = sresp.GetUInt();                      // Acquire value for 'Count'.
            }   catch {
            
                return false;           // Failed parsing response.
            }

            // Success.
            return true;
        }


        /// <summary>
        /// The reply holds Input and Stimuli as ints, Mode as a byte, then two 16-character fields:
        /// 4 + 4 + 1 + 16 + 16 = 41. That is the amount the parse below takes from sresp, and
        /// LengthRecv_ButtonGet has to allow for it.
        /// </summary>
        public virtual bool ButtonGet( uint Id, out int Input, out int Stimuli, out byte Mode, 
                                       out char[] Type, out char[] Descriptor ) {

            Input = 0;                    // Prepare default value for 'Input'.
            Stimuli = 0;                    // Prepare default value for 'Stimuli'.
            Mode = 0;                    // Prepare default value for 'Mode'.
            Type = null;                    // Prepare default value for 'Type'.
            Descriptor = null;                    // Prepare default value for 'Descriptor'.

            // Prepare request opcode array.
            byte[] req =  Opcodes_ButtonGet;

            // Prepare required response length.
            int resplen = LengthRecv_ButtonGet;

            // Prepare telecommand data stream. 
            ByteStream sreq = new ByteStream( req );

            // Insert additional telecommand data.
            sreq.Put( (uint) Id );

            // Send packet and receive response.
            ByteStream sresp;
            if( !SendAndReceive( sreq, out sresp, req, resplen ) )
                return false;
           
            // Parse response values from response data.
            try {

                Input = sresp.GetInt();                       // Acquire value for 'Input'.

                Stimuli = sresp.GetInt();                     // Acquire value for 'Stimuli'.

                Mode = sresp.GetByte();                       // Acquire value for 'Mode'.

                Type = sresp.GetChar( 16 );                   // Acquire value for 'Type'.

                Descriptor = sresp.GetChar( 16 );             // Acquire value for 'Descriptor'.
            }   catch {
            
                return false;           // Failed parsing response.
            }

            // Success.
            return true;
        }


        /// <summary>
        /// After the uint Id, Stimuli and Mode are sent in the same order and widths that ButtonGet
        /// reads them back: an int, then a byte.
        /// </summary>
        public virtual bool ButtonSet( uint Id, int Stimuli, byte Mode, out byte Status ) {
           
            Status = 0;                    // Prepare default value for 'Status'.

            // Prepare request opcode array.
            byte[] req =  Opcodes_ButtonSet;

            // Prepare required response length.
            int resplen = 1;

            // Prepare telecommand data stream.
            ByteStream sreq = new ByteStream( req );

            // Insert additional telecommand data.
            sreq.Put( (uint) Id );

            sreq.Put( (int) Stimuli );

            // Mode is the last field. Its position depends on Id and Stimuli being four bytes each
            // ahead of it.
            sreq.Put( (byte) Mode );

            // Send packet and receive response.
            ByteStream sresp;
            if( !SendAndReceive( sreq, out sresp, req, resplen ) )
                return false;
           
            // Parse response values from response data.
            try {

                Status = sresp.GetByte();                     // Acquire value for 'Status'.
            }   catch {
            
                return false;           // Failed parsing response.
            }
          
            // Success.
            return true;
        }


        /// <summary>
        /// Count is sent as its own byte, but Id, Stimuli and Mode always go out with a width of 4,
        /// and Status always comes back as 4 bytes whatever Count holds. Nothing in this method
        /// compares Count with the lengths of the arrays passed in.
        /// </summary>
        public virtual bool ButtonSetMultiple( byte Count, uint[] Id, int[] Stimuli, byte[] Mode, 
                                               out byte[] Status ) {

            // Status starts as null rather than an empty array, so a caller that ignores the bool
            // and indexes Status after a failure gets a NullReferenceException.
            Status =  null;                    // Prepare default value for 'Status'.

            // Prepare request opcode array.
            byte[] req =  Opcodes_ButtonSetMultiple;

            // Prepare required response length.
            int resplen = 4;

            // Prepare telecommand data stream.
            ByteStream sreq = new ByteStream( req );

            // Insert additional telecommand data.
            sreq.Put( (byte) Count );

            sreq.Put( (uint[]) Id, 4 );

            sreq.Put( (int[]) Stimuli, 4 );

            sreq.Put( (byte[]) Mode, 4 );

            // Send packet and receive response.
            ByteStream sresp;
            if( !SendAndReceive( sreq, out sresp, req, resplen ) )
                return false;
           
            // Parse response values from response data.
            try {

                // Four bytes are read here, matching resplen = 4 and the width of 4 used for the
                // arrays sent above, independent of Count.
                Status = sresp.GetByte( 4 );                  // Acquire value for 'Status'.
            }   catch {
            
                return false;           // Failed parsing response.
            }

            // Success.
            return true;
        }

        
/*******************************************************************************
 *
 * FSM Subsystem Telecommands and Telemetry Starts Here 
 * 
 ******************************************************************************/


        public virtual bool FsmCount( out ushort Count ) {

            // Count is a ushort, so at most 65535 state machines can be reported, matching the
            // ushort Id that the other Fsm methods take.
            Count = 0;                    // Prepare default value for 'Count'.

            // Prepare request opcode array.
            byte[] req =  Opcodes_FsmCount;

            // Prepare required response length.
            int resplen = 2;

            // Prepare telecommand data stream. 
            ByteStream sreq = new ByteStream( req );

            // Send packet and receive response.
            ByteStream sresp;
            if( !SendAndReceive( sreq, out sresp, req, resplen ) )
                return false;
           
            // Parse response values from response data.
            try {

                Count = sresp.GetUShort();                    // Acquire value for 'Count'.
            }   catch {
            
                return false;           // Failed parsing response.
            }

            // Success.
            return true;
        }


        /// <summary>
        /// The reply is a 32-character Name followed by three ushorts: 32 + 2 + 2 + 2 = 38. Id is a
        /// ushort, the same width FsmCount returns.
        /// </summary>
        public virtual bool FsmInfo( ushort Id, out char[] Name, out ushort StateCount, 
                                     out ushort TransitionCount, out ushort TriggerCount ) {

            Name = null;                    // Prepare default value for 'Name'.
            StateCount = 0;                    // Prepare default value for 'StateCount'.
            TransitionCount = 0;                    // Prepare default value for 'TransitionCount'.
            TriggerCount = 0;                    // Prepare default value for 'TriggerCount'.

            // Prepare request opcode array.
            byte[] req =  Opcodes_FsmInfo;

            // Prepare required response length.
            int resplen = LengthRecv_FsmInfo;

            // Prepare telecommand data stream. 
            ByteStream sreq = new ByteStream( req );

            // Insert additional telecommand data.
            sreq.Put( (ushort) Id );

            // Send packet and receive response.
            ByteStream sresp;
            if( !SendAndReceive( sreq, out sresp, req, resplen ) )
                return false;
           
            // Parse response values from response data.
            try {

                Name = sresp.GetChar( 32 );                   // Acquire value for 'Name'.

                StateCount = sresp.GetUShort();               // Acquire value for 'StateCount'.

                TransitionCount = sresp.GetUShort();          // Acquire value for 'TransitionCount'.

                TriggerCount = sresp.GetUShort();             // Acquire value for 'TriggerCount'.
            }   catch {
            
                return false;           // Failed parsing response.
            }

            // Success.
            return true;
        }


        /// <summary>
        /// The reply is a 64-character Name, three ushorts and one byte. Counting one byte per
        /// character, as the 16-byte InfoVendor reply does, that is 64 + 2 + 2 + 2 + 1 = 71, the
        /// resplen below. Widening Name or adding a field means changing 71 as well.
        /// </summary>
        public virtual bool FsmStateInfo( ushort Id, ushort State, out char[] Name, out ushort Initial, 
                                          out ushort Parent, out ushort Sibling, out byte Parallel ) {

            Name = null;                    // Prepare default value for 'Name'.
            Initial = 0;                    // Prepare default value for 'Initial'.
            Parent = 0;                    // Prepare default value for 'Parent'.
            Sibling = 0;                    // Prepare default value for 'Sibling'.
            Parallel = 0;                    // Prepare default value for 'Parallel'.

            // Prepare request opcode array.
            byte[] req =  Opcodes_FsmStateInfo;

            // Prepare required response length.
            int resplen = 71;

            // Prepare telecommand data stream. 
            ByteStream sreq = new ByteStream( req );

            // Insert additional telecommand data.
            sreq.Put( (ushort) Id );

            sreq.Put( (ushort) State );

            // Send packet and receive response.
            ByteStream sresp;
            if( !SendAndReceive( sreq, out sresp, req, resplen ) )
                return false;
           
            // Parse response values from response data.
            try {

                Name = sresp.GetChar( 64 );                   // Acquire value for 'Name'.

                Initial = sresp.GetUShort();                  // Acquire value for 'Initial'.

                Parent = sresp.GetUShort();                   // Acquire value for 'Parent'.

                Sibling = sresp.GetUShort();                  // Acquire value for 'Sibling'.

                Parallel = sresp.GetByte();                   // Acquire value for 'Parallel'.
            }   catch {
            
                return false;           // Failed parsing response.
            }

            // Success.
            return true;
        }


        /// <summary>
        /// Name is read as one 256-character block. resplen and the GetChar count are both 256 and
        /// must stay equal.
        /// </summary>
        public virtual bool FsmActiveStateNames( ushort Id, out char[] Name ) {

            Name = null;                    // Prepare default value for 'Name'.

            // Prepare request opcode array.
            byte[] req =  Opcodes_FsmActiveStateNames;

            // Prepare required response length.
            int resplen = 256;

            // Prepare telecommand data stream. 
            ByteStream sreq = new ByteStream( req );

            // Insert additional telecommand data.
            sreq.Put( (ushort) Id );

            // Send packet and receive response.
            ByteStream sresp;
            if( !SendAndReceive( sreq, out sresp, req, resplen ) )
                return false;
           
            // Parse response values from response data.
            try {

                Name = sresp.GetChar( 256 );                  // Acquire value for 'Name'.
            }   catch {
            
                return false;           // Failed parsing response.
            }

            // Success.
            return true;
        }


        /// <summary>
        /// States comes back as 64 raw bytes. resplen 64 must stay equal to the GetByte count.
        /// </summary>
        public virtual bool FsmActiveStates( ushort Id, out byte[] States ) {

            States = null;                    // Prepare default value for 'States'.

            // Prepare request opcode array.
            byte[] req =  Opcodes_FsmActiveStates;

            // Prepare required response length.
            int resplen = 64;

            // Prepare telecommand data stream. 
            ByteStream sreq = new ByteStream( req );

            // Insert additional telecommand data.
            sreq.Put( (ushort) Id );

            // Send packet and receive response.
            ByteStream sresp;
            if( !SendAndReceive( sreq, out sresp, req, resplen ) )
                return false;
           
            // Parse response values from response data.
            try {

                States = sresp.GetByte( 64 );                 // Acquire value for 'States'.
            }   catch {
            
                return false;           // Failed parsing response.
            }

            // Success.
            return true;
        }


        /// <summary>
        /// The reply is Status, Entries, then 256 data bytes: 1 + 1 + 256 = 258.
        /// DebugLoggerReadEntries returns the same three items in the opposite order, so the two
        /// parsing blocks cannot be copied from one method to the other.
        /// </summary>
        public virtual bool FsmReadLog( ushort Id, out byte Status, out byte Entries, out byte[] Data ) {

            Status = 0;                    // Prepare default value for 'Status'.
            Entries = 0;                    // Prepare default value for 'Entries'.
            Data = null;                    // Prepare default value for 'Data'.

            // Prepare request opcode array.
            byte[] req =  Opcodes_FsmReadLog;

            // Prepare required response length.
            int resplen = 258;

            // Prepare telecommand data stream. 
            ByteStream sreq = new ByteStream( req );

            // Insert additional telecommand data.
            sreq.Put( (ushort) Id );

            // Send packet and receive response.
            ByteStream sresp;
            if( !SendAndReceive( sreq, out sresp, req, resplen ) )
                return false;
            
            // Parse response values from response data.
            try {

                Status = sresp.GetByte();                     // Acquire value for 'Status'.

                Entries = sresp.GetByte();                    // Acquire value for 'Entries'.

                Data = sresp.GetByte( 256 );                  // Acquire value for 'Data'.
            }   catch {
            
                return false;           // Failed parsing response.
            }

            // Success.
            return true;
        }

        
/*******************************************************************************
 *
 * Debug Logger Subsystem Telecommands and Telemetry Starts Here 
 * 
 ******************************************************************************/        


        public virtual bool DebugLoggerCount( out byte Count ) {

            Count = 0;                    // Prepare default value for 'Count'.

            // Prepare request opcode array.
            byte[] req =  Opcodes_DebugLoggerCount;

            // Prepare required response length.
            int resplen = 1;

            // Prepare telecommand data stream. 
            ByteStream sreq = new ByteStream( req );

            // Send packet and receive response.
            ByteStream sresp;
            if( !SendAndReceive( sreq, out sresp, req, resplen ) )
                return false;
           
            // Parse response values from response data.
            try {

                Count = sresp.GetByte();                      // Acquire value for 'Count'.
            }   catch {
            
                return false;           // Failed parsing response.
            }

            // Success.
            return true;
        }


        /// <summary>
        /// Debug logger ids are single bytes, the same width DebugLoggerCount returns.
        /// </summary>
        public virtual bool DebugLoggerInfo( byte Id, out char[] Descriptor ) {

            Descriptor = null;                    // Prepare default value for 'Descriptor'.

            // Prepare request opcode array.
            byte[] req =  Opcodes_DebugLoggerInfo;

            // Prepare required response length.
            int resplen = 32;

            // Prepare telecommand data stream. 
            ByteStream sreq = new ByteStream( req );

            // Insert additional telecommand data.
            sreq.Put( (byte) Id );

            // Send packet and receive response.
            ByteStream sresp;
            if( !SendAndReceive( sreq, out sresp, req, resplen ) )
                return false;
           
            // Parse response values from response data.
            try {

                Descriptor = sresp.GetChar( 32 );             // Acquire value for 'Descriptor'.
            }   catch {
            
                return false;           // Failed parsing response.
            }

            // Success.
            return true;
        }


        public virtual bool DebugLoggerSourceCount( byte Id, out byte SourceCount ) {

            SourceCount = 0;                    // Prepare default value for 'SourceCount'.

            // Prepare request opcode array.
            byte[] req =  Opcodes_DebugLoggerSourceCount;

            // Prepare required response length.
            int resplen = 1;

            // Prepare telecommand data stream. 
            ByteStream sreq = new ByteStream( req );

            // Insert additional telecommand data.
            sreq.Put( (byte) Id );

            // Send packet and receive response.
            ByteStream sresp;
            if( !SendAndReceive( sreq, out sresp, req, resplen ) )
                return false;
           
            // Parse response values from response data.
            try {

                SourceCount = sresp.GetByte();                // Acquire value for 'SourceCount'.
            }   catch {
            
                return false;           // Failed parsing response.
            }

            // Success.
            return true;
        }


        /// <summary>
        /// Both ids go out as single bytes, Id before SourceId. Swapping the two Put calls swaps
        /// their meaning on the wire.
        /// </summary>
        public virtual bool DebugLoggerSourceInfo( byte Id, byte SourceId, out char[] Descriptor ) {

            Descriptor = null;                    // Prepare default value for 'Descriptor'.

            // Prepare request opcode array.
            byte[] req =  Opcodes_DebugLoggerSourceInfo;

            // Prepare required response length.
            int resplen = 32;

            // Prepare telecommand data stream. 
            ByteStream sreq = new ByteStream( req );

            // Insert additional telecommand data.
            sreq.Put( (byte) Id );

            sreq.Put( (byte) SourceId );

            // Send packet and receive response.
            ByteStream sresp;
            if( !SendAndReceive( sreq, out sresp, req, resplen ) )
                return false;
           
            // Parse response values from response data.
            try {

                Descriptor = sresp.GetChar( 32 );             // Acquire value for 'Descriptor'.
            }   catch {
            
                return false;           // Failed parsing response.
            }

            // Success.
            return true;
        }


        /// <summary>
        /// The reply is a single four-byte uint.
        /// </summary>
        public virtual bool DebugLoggerTimeResolution( byte Id, out uint TicksPerSecond ) {

            TicksPerSecond = 0;                    // Prepare default value for 'TicksPerSecond'.

            // Prepare request opcode array.
            byte[] req =  Opcodes_DebugLoggerTimeResolution;

            // Prepare required response length.
            int resplen = 4;

            // Prepare telecommand data stream. 
            ByteStream sreq = new ByteStream( req );

            // Insert additional telecommand data.
            sreq.Put( (byte) Id );

            // Send packet and receive response.
            ByteStream sresp;
            if( !SendAndReceive( sreq, out sresp, req, resplen ) )
                return false;
           
            // Parse response values from response data.
            try {

                TicksPerSecond = sresp.GetUInt();             // Acquire value for 'TicksPerSecond'.
            }   catch {
            
                return false;           // Failed parsing response.
            }

            // Success.
            return true;
        }


        /// <summary>
        /// The reply order here is Data (256 bytes), then Entries, then Status, for 256 + 1 + 1 =
        /// 258. This is the reverse of FsmReadLog.
        /// </summary>
        public virtual bool DebugLoggerReadEntries( byte Id, out byte[] Data, out byte Entries, out byte Status ) {

            Data = null;                    // Prepare default value for 'Data'.
            Entries = 0;                    // Prepare default value for 'Entries'.
            Status = 0;                    // Prepare default value for 'Status'.

            // Prepare request opcode array.
            byte[] req =  Opcodes_DebugLoggerReadEntries;

            // Prepare required response length.
            int resplen = 258;

            // Prepare telecommand data stream. 
            ByteStream sreq = new ByteStream( req );

            // Insert additional telecommand data.
            sreq.Put( (byte) Id );

            // Send packet and receive response.
            ByteStream sresp;
            if( !SendAndReceive( sreq, out sresp, req, resplen ) )
                return false;
           
            // Parse response values from response data.
            try {

                // Data must be read first. Reading Status first, as FsmReadLog does, would take
                // the first data byte as Status and shift every later field by one.
                Data = sresp.GetByte( 256 );                  // Acquire value for 'Data'.

                Entries = sresp.GetByte();                    // Acquire value for 'Entries'.

                Status = sresp.GetByte();                     // Acquire value for 'Status'.
            }   catch {
            
                return false;           // Failed parsing response.
            }

            // Success.
            return true;
        }


        /// <summary>
        /// Id goes out as one byte and the reply is one Status byte, returned unexamined.
        /// </summary>
        public virtual bool DebugLoggerDeleteEntry( byte Id, out byte Status ) {
           
            Status = 0;                    // Prepare default value for 'Status'.

            // Prepare request opcode array.
            byte[] req =  Opcodes_DebugLoggerDeleteEntry;

            // Prepare required response length.
            int resplen = 1;

            // Prepare telecommand data stream.
            ByteStream sreq = new ByteStream( req );

            // Insert additional telecommand data.
            sreq.Put( (byte) Id );

            // Send packet and receive response.
            ByteStream sresp;
            if( !SendAndReceive( sreq, out sresp, req, resplen ) )
                return false;
           
            // Parse response values from response data.
            try {

                Status = sresp.GetByte();                     // Acquire value for 'Status'.
            }   catch {
            
                return false;           // Failed parsing response.
            }

            // Success.
            return true;
        }


        /// <summary>
        /// The reply is a single four-byte uint.
        /// </summary>
        public virtual bool DebugLoggerTime( byte Id, out uint Time ) {

            Time = 0;                    // Prepare default value for 'Time'.

            // Prepare request opcode array.
            byte[] req =  Opcodes_DebugLoggerTime;

            // Prepare required response length.
            int resplen = 4;

            // Prepare telecommand data stream. 
            ByteStream sreq = new ByteStream( req );

            // Insert additional telecommand data.
            sreq.Put( (byte) Id );

            // Send packet and receive response.
            ByteStream sresp;
            if( !SendAndReceive( sreq, out sresp, req, resplen ) )
                return false;
           
            // Parse response values from response data.
            try {

                Time = sresp.GetUInt();                       // Acquire value for 'Time'.
            }   catch {
            
                return false;           // Failed parsing response.
            }

            // Success.
            return true;
        }

        
/*******************************************************************************
 *
 * Flash Subsystem Telecommands and Telemetry Starts Here 
 * 
 ******************************************************************************/


        public virtual bool FlashOpen( char[] Password, out byte Status ) {
           
            // Password is put as a 12-character field after the opcode. Nothing in this method
            // checks its length.
            Status = 0;                    // Prepare default value for 'Status'.

            // Prepare request opcode array.
            byte[] req =  Opcodes_FlashOpen;

            // Prepare required response length.
            int resplen = 1;

            // Prepare telecommand data stream.
            ByteStream sreq = new ByteStream( req );

            // Insert additional telecommand data.
            sreq.Put( (char[]) Password, 12 );

            // Send packet and receive response.
            ByteStream sresp;
            if( !SendAndReceive( sreq, out sresp, req, resplen ) )
                return false;
           
            // Parse response values from response data.
            try {

                Status = sresp.GetByte();                     // Acquire value for 'Status'.
            }   catch {
            
                return false;           // Failed parsing response.
            }

            // Success.
            return true;
        }


        /// <summary>
        /// Pages is a uint, the same width as the Page argument taken by FlashPageInfo, FlashWrite,
        /// FlashRead and FlashErasePage.
        /// </summary>
        public virtual bool FlashPageCount( out uint Pages ) {

            Pages = 0;                    // Prepare default value for 'Pages'.

            // Prepare request opcode array.
            byte[] req =  Opcodes_FlashPageCount;

            // Prepare required response length.
            int resplen = 4;

            // Prepare telecommand data stream. 
            ByteStream sreq = new ByteStream( req );

            // Send packet and receive response.
            ByteStream sresp;
            if( !SendAndReceive( sreq, out sresp, req, resplen ) )
                return false;
           
            // Parse response values from response data.
            try {

                Pages = sresp.GetUInt();                      // Acquire value for 'Pages'.
            }   catch {
            
                return false;           // Failed parsing response.
            }

            // Success.
            return true;
        }


        /// <summary>
        /// The reply is three uints, 3 × 4 = 12 bytes, read as PageSize, SegmentCount, SegmentSize
        /// in that order.
        /// </summary>
        public virtual bool FlashPageInfo( uint Page, out uint PageSize, out uint SegmentCount, out uint SegmentSize ) {

            PageSize = 0;                    // Prepare default value for 'PageSize'.
            SegmentCount = 0;                    // Prepare default value for 'SegmentCount'.
            SegmentSize = 0;                    // Prepare default value for 'SegmentSize'.

            // Prepare request opcode array.
            byte[] req =  Opcodes_FlashPageInfo;

            // Prepare required response length.
            int resplen = 12;

            // Prepare telecommand data stream. 
            ByteStream sreq = new ByteStream( req );

            // Insert additional telecommand data.
            sreq.Put( (uint) Page );

            // Send packet and receive response.
            ByteStream sresp;
            if( !SendAndReceive( sreq, out sresp, req, resplen ) )
                return false;
           
            // Parse response values from response data.
            try {

                PageSize = sresp.GetUInt();                   // Acquire value for 'PageSize'.

                SegmentCount = sresp.GetUInt();               // Acquire value for 'SegmentCount'.

                SegmentSize = sresp.GetUInt();                // Acquire value for 'SegmentSize'.
            }   catch {
            
                return false;           // Failed parsing response.
            }

            // Success.
            return true;
        }


        /// <summary>
        /// Page and Segment go out as two uints ahead of a 256-element Data field. That is the same
        /// Page, Segment and data width FlashRead uses, so a block read there can be written back
        /// here unchanged.
        /// </summary>
        public virtual bool FlashWrite( uint Page, uint Segment, byte[] Data, out byte Status ) {
           
            Status = 0;                    // Prepare default value for 'Status'.

            // Prepare request opcode array.
            byte[] req =  Opcodes_FlashWrite;

            // Prepare required response length.
            int resplen = 1;

            // Prepare telecommand data stream.
            ByteStream sreq = new ByteStream( req );

            // Insert additional telecommand data.
            sreq.Put( (uint) Page );

            sreq.Put( (uint) Segment );

            // 256 is the element count given to Put for Data. Nothing in this method checks Data's
            // length against it.
            sreq.Put( (byte[]) Data, 256 );

            // Send packet and receive response.
            ByteStream sresp;
            if( !SendAndReceive( sreq, out sresp, req, resplen ) )
                return false;
           
            // Parse response values from response data.
            try {

                Status = sresp.GetByte();                     // Acquire value for 'Status'.
            }   catch {
            
                return false;           // Failed parsing response.
            }

            // Success.
            return true;
        }


        /// <summary>
        /// The reply is a Status byte followed by 256 data bytes, 1 + 256 = 257. The 256 matches
        /// the width of the Data field that FlashWrite sends.
        /// </summary>
        public virtual bool FlashRead( uint Page, uint Segment, out byte Status, out byte[] Data ) {

            Status = 0;                    // Prepare default value for 'Status'.
            Data = null;                    // Prepare default value for 'Data'.

            // Prepare request opcode array.
            byte[] req =  Opcodes_FlashRead;

            // Prepare required response length.
            int resplen = 257;

            // Prepare telecommand data stream. 
            ByteStream sreq = new ByteStream( req );

            // Insert additional telecommand data.
            sreq.Put( (uint) Page );

            sreq.Put( (uint) Segment );

            // Send packet and receive response.
            ByteStream sresp;
            if( !SendAndReceive( sreq, out sresp, req, resplen ) )
                return false;
           
            // Parse response values from response data.
            try {

                Status = sresp.GetByte();                     // Acquire value for 'Status'.

                // Data follows Status, so it starts at the second byte of the reply; the count of
                // 256 must stay in step with resplen = 257.
                Data = sresp.GetByte( 256 );                  // Acquire value for 'Data'.
            }   catch {
            
                return false;           // Failed parsing response.
            }

            // Success.
            return true;
        }


        /// <summary>
        /// Page goes out as a uint and the reply is one Status byte, returned unexamined.
        /// </summary>
        public virtual bool FlashErasePage( uint Page, out byte Status ) {
           
            Status = 0;                    // Prepare default value for 'Status'.

            // Prepare request opcode array.
            byte[] req =  Opcodes_FlashErasePage;

            // Prepare required response length.
            int resplen = 1;

            // Prepare telecommand data stream.
            ByteStream sreq = new ByteStream( req );

            // Insert additional telecommand data.
            sreq.Put( (uint) Page );

            // Send packet and receive response.
            ByteStream sresp;
            if( !SendAndReceive( sreq, out sresp, req, resplen ) )
                return false;
          
            // Parse response values from response data.
            try {

                Status = sresp.GetByte();                     // Acquire value for 'Status'.
            }   catch {
            
                return false;           // Failed parsing response.
            }

            // Success.
            return true;
        }


        /// <summary>
        /// The reply is Page, Segment and Offset as three uints, then a trailing Status byte: 4 + 4
        /// + 4 + 1 = 13, the resplen below.
        /// </summary>
        public virtual bool FlashAddressInfo( uint Address, out uint Page, out uint Segment, out uint Offset, 
                                              out byte Status ) {

            Page = 0;                    // Prepare default value for 'Page'.
            Segment = 0;                    // Prepare default value for 'Segment'.
            Offset = 0;                    // Prepare default value for 'Offset'.
            Status = 0;                    // Prepare default value for 'Status'.

            // Prepare request opcode array.
            byte[] req =  Opcodes_FlashAddressInfo;

            // Prepare required response length.
            int resplen = 13;

            // Prepare telecommand data stream. 
            ByteStream sreq = new ByteStream( req );

            // Insert additional telecommand data.
            sreq.Put( (uint) Address );

            // Send packet and receive response.
            ByteStream sresp;
            if( !SendAndReceive( sreq, out sresp, req, resplen ) )
                return false;
           
            // Parse response values from response data.
            try {

                Page = sresp.GetUInt();                       // Acquire value for 'Page'.

                Segment = sresp.GetUInt();                    // Acquire value for 'Segment'.

                Offset = sresp.GetUInt();                     // Acquire value for 'Offset'.

                // Status is the last field, so it sits after the twelve bytes of Page, Segment and
                // Offset. Moving it earlier would change every offset before it.
                Status = sresp.GetByte();                     // Acquire value for 'Status'.
            }   catch {
            
                return false;           // Failed parsing response.
            }
     
            // Success.
            return true;
        }

        
/*******************************************************************************
 *
 * Input Output Subsystem Telecommands and Telemetry Starts Here 
 * 
 ******************************************************************************/        


        public virtual bool InputOutputAnalogOutputCount( out uint Count ) {

            // Count is a uint, the same width as the Id taken by the analog output methods.
            Count = 0;                    // Prepare default value for 'Count'.

            // Prepare request opcode array.
            byte[] req =  Opcodes_InputOutputAnalogOutputCount;

            // Prepare required response length.
            int resplen = 4;

            // Prepare telecommand data stream. 
            ByteStream sreq = new ByteStream( req );

            // Send packet and receive response.
            ByteStream sresp;
            if( !SendAndReceive( sreq, out sresp, req, resplen ) )
                return false;
           
            // Parse response values from response data.
            try {

                Count = sresp.GetUInt();                      // Acquire value for 'Count'.
            }   catch {
            
                return false;           // Failed parsing response.
            }

            // Success.
            return true;
        }


        /// <summary>
        /// The reply is Value, Min and Max as ints, Type and State as bytes, then a 16-character
        /// Descriptor: 4 + 4 + 4 + 1 + 1 + 16 = 30. That is what the parse below consumes from
        /// sresp, so LengthRecv_InputOutputAnalogOutputGet and these reads have to agree.
        /// </summary>
        public virtual bool InputOutputAnalogOutputGet( uint Id, out int Value, out int Min, out int Max, 
                                                        out byte Type, out byte State, out char[] Descriptor ) {

            Value = 0;                    // Prepare default value for 'Value'.
            Min = 0;                    // Prepare default value for 'Min'.
            Max = 0;                    // Prepare default value for 'Max'.
            Type = 0;                    // Prepare default value for 'Type'.
            State = 0;                    // Prepare default value for 'State'.
            Descriptor = null;                    // Prepare default value for 'Descriptor'.

            // Prepare request opcode array.
            byte[] req =  Opcodes_InputOutputAnalogOutputGet;

            // Prepare required response length.
            int resplen = LengthRecv_InputOutputAnalogOutputGet;

            // Prepare telecommand data stream. 
            ByteStream sreq = new ByteStream( req );

            // Insert additional telecommand data.
            sreq.Put( (uint) Id );

            // Send packet and receive response.
            ByteStream sresp;
            if( !SendAndReceive( sreq, out sresp, req, resplen ) )
                return false;
           
            // Parse response values from response data.
            try {

                Value = sresp.GetInt();                       // Acquire value for 'Value'.

                Min = sresp.GetInt();                         // Acquire value for 'Min'.

                Max = sresp.GetInt();                         // Acquire value for 'Max'.

                Type = sresp.GetByte();                       // Acquire value for 'Type'.

                State = sresp.GetByte();                      // Acquire value for 'State'.

                Descriptor = sresp.GetChar( 16 );             // Acquire value for 'Descriptor'.
            }   catch {
            
                return false;           // Failed parsing response.
            }

            // Success.
            return true;
        }


        /// <summary>
        /// Value is sent as given. Nothing in this method checks it against the Min and Max that
        /// InputOutputAnalogOutputGet reports, so any range limit rests with the caller or the
        /// device.
        /// </summary>
        public virtual bool InputOutputAnalogOutputSet( uint Id, int Value, out byte Status ) {
           
            Status = 0;                    // Prepare default value for 'Status'.

            // Prepare request opcode array.
            byte[] req =  Opcodes_InputOutputAnalogOutputSet;

            // Prepare required response length.
            int resplen = 1;

            // Prepare telecommand data stream.
            ByteStream sreq = new ByteStream( req );

            // Insert additional telecommand data.
            sreq.Put( (uint) Id );

            // The request body is the uint Id followed by this int. Value is signed, so negative
            // numbers go out as they are.
            sreq.Put( (int) Value );

            // Send packet and receive response.
            ByteStream sresp;
            if( !SendAndReceive( sreq, out sresp, req, resplen ) )
                return false;
           
            // Parse response values from response data.
            try {

                Status = sresp.GetByte();                     // Acquire value for 'Status'.
            }   catch {
            
                return false;           // Failed parsing response.
            }

            // Success.
            return true;
        }


        /// <summary>
        /// The request is the uint Id followed by one Enable byte, in that order.
        /// </summary>
        public virtual bool InputOutputAnalogOutputEnable( uint Id, byte Enable, out byte Status ) {
           
            Status = 0;                    // Prepare default value for 'Status'.

            // Prepare request opcode array.
            byte[] req =  Opcodes_InputOutputAnalogOutputEnable;

            // Prepare required response length.
            int resplen = 1;

            // Prepare telecommand data stream.
            ByteStream sreq = new ByteStream( req );

            // Insert additional telecommand data.
            sreq.Put( (uint) Id );

            sreq.Put( (byte) Enable );

            // Send packet and receive response.
            ByteStream sresp;
            if( !SendAndReceive( sreq, out sresp, req, resplen ) )
                return false;
           
            // Parse response values from response data.
            try {

                Status = sresp.GetByte();                     // Acquire value for 'Status'.
            }   catch {
            
                return false;           // Failed parsing response.
            }

            // Success.
            return true;
        }


        /// <summary>
        /// Count is a uint, the same width as the Id taken by InputOutputAnalogInputInfo,
        /// InputOutputAnalogInputGet and InputOutputAnalogInputEnable.
        /// </summary>
        public virtual bool InputOutputAnalogInputCount( out uint Count ) {

            Count = 0;                    // Prepare default value for 'Count'.

            // Prepare request opcode array.
            byte[] req =  Opcodes_InputOutputAnalogInputCount;

            // Prepare required response length.
            int resplen = 4;

            // Prepare telecommand data stream. 
            ByteStream sreq = new ByteStream( req );

            // Send packet and receive response.
            ByteStream sresp;
            if( !SendAndReceive( sreq, out sresp, req, resplen ) )
                return false;
           
            // Parse response values from response data.
            try {

                Count = sresp.GetUInt();                      // Acquire value for 'Count'.
            }   catch {
            
                return false;           // Failed parsing response.
            }

            // Success.
            return true;
        }


        /// <summary>
        /// Same layout as InputOutputAnalogOutputGet without the leading Value: 4 + 4 + 1 + 1 + 16
        /// = 26 bytes read below.
        /// </summary>
        public virtual bool InputOutputAnalogInputInfo( uint Id, out int Min, out int Max, out byte Type, 
                                                        out byte State, out char[] Descriptor ) {

            Min = 0;                    // Prepare default value for 'Min'.
            Max = 0;                    // Prepare default value for 'Max'.
            Type = 0;                    // Prepare default value for 'Type'.
            State = 0;                    // Prepare default value for 'State'.
            Descriptor = null;                    // Prepare default value for 'Descriptor'.

            // Prepare request opcode array.
            byte[] req =  Opcodes_InputOutputAnalogInputInfo;

            // Prepare required response length.
            int resplen = LengthRecv_InputOutputAnalogInputInfo;

            // Prepare telecommand data stream. 
            ByteStream sreq = new ByteStream( req );

            // Insert additional telecommand data.
            sreq.Put( (uint) Id );

            // Send packet and receive response.
            ByteStream sresp;
            if( !SendAndReceive( sreq, out sresp, req, resplen ) )
                return false;
           
            // Parse response values from response data.
            try {

                Min = sresp.GetInt();                         // Acquire value for 'Min'.

                Max = sresp.GetInt();                         // Acquire value for 'Max'.

                Type = sresp.GetByte();                       // Acquire value for 'Type'.

                State = sresp.GetByte();                      // Acquire value for 'State'.

                Descriptor = sresp.GetChar( 16 );             // Acquire value for 'Descriptor'.
            }   catch {
            
                return false;           // Failed parsing response.
            }

            // Success.
            return true;
        }


        /// <summary>
        /// The reply is an int Value followed by a Status byte, 4 + 1 = 5. Value is parsed first,
        /// so a reply too short for Status still leaves Value set when false is returned.
        /// </summary>
        public virtual bool InputOutputAnalogInputGet( uint Id, out int Value, out byte Status ) {

            Value = 0;                    // Prepare default value for 'Value'.
            Status = 0;                    // Prepare default value for 'Status'.

            // Prepare request opcode array.
            byte[] req =  Opcodes_InputOutputAnalogInputGet;

            // Prepare required response length.
            int resplen = 5;

            // Prepare telecommand data stream. 
            ByteStream sreq = new ByteStream( req );

            // Insert additional telecommand data.
            sreq.Put( (uint) Id );

            // Send packet and receive response.
            ByteStream sresp;
            if( !SendAndReceive( sreq, out sresp, req, resplen ) )
                return false;
           
            // Parse response values from response data.
            try {

                Value = sresp.GetInt();                       // Acquire value for 'Value'.

                Status = sresp.GetByte();                     // Acquire value for 'Status'.
            }   catch {
            
                return false;           // Failed parsing response.
            }

            // Success.
            return true;
        }


        /// <summary>
        /// Same request layout as InputOutputAnalogOutputEnable: a uint Id, then one Enable byte.
        /// </summary>
        public virtual bool InputOutputAnalogInputEnable( uint Id, byte Enable, out byte Status ) {
           
            Status = 0;                    // Prepare default value for 'Status'.

            // Prepare request opcode array.
            byte[] req =  Opcodes_InputOutputAnalogInputEnable;

            // Prepare required response length.
            int resplen = 1;

            // Prepare telecommand data stream.
            ByteStream sreq = new ByteStream( req );

            // Insert additional telecommand data.
            sreq.Put( (uint) Id );

            sreq.Put( (byte) Enable );

            // Send packet and receive response.
            ByteStream sresp;
            if( !SendAndReceive( sreq, out sresp, req, resplen ) )
                return false;
           
            // Parse response values from response data.
            try {

                Status = sresp.GetByte();                     // Acquire value for 'Status'.
            }   catch {
            
                return false;           // Failed parsing response.
            }

            // Success.
            return true;
        }


        /// <summary>
        /// The reply is a ushort Scaling followed by Status, 2 + 1 = 3.
        /// </summary>
        public virtual bool InputOutputAnalogOutputScalingGet( uint Id, out ushort Scaling, out byte Status ) {

            Scaling = 0;                    // Prepare default value for 'Scaling'.
            Status = 0;                    // Prepare default value for 'Status'.

            // Prepare request opcode array.
            byte[] req =  Opcodes_InputOutputAnalogOutputScalingGet;

            // Prepare required response length.
            int resplen = 3;

            // Prepare telecommand data stream. 
            ByteStream sreq = new ByteStream( req );

            // Insert additional telecommand data.
            sreq.Put( (uint) Id );

            // Send packet and receive response.
            ByteStream sresp;
            if( !SendAndReceive( sreq, out sresp, req, resplen ) )
                return false;
           
            // Parse response values from response data.
            try {

                Scaling = sresp.GetUShort();                  // Acquire value for 'Scaling'.

                Status = sresp.GetByte();                     // Acquire value for 'Status'.
            }   catch {
            
                return false;           // Failed parsing response.
            }

            // Success.
            return true;
        }


        /// <summary>
        /// Scaling goes out as a ushort, the same width InputOutputAnalogOutputScalingGet reads
        /// back, so a value read there can be written here unchanged.
        /// </summary>
        public virtual bool InputOutputAnalogOutputScalingSet( uint Id, ushort Scaling, out byte Status ) {
           
            Status = 0;                    // Prepare default value for 'Status'.

            // Prepare request opcode array.
            byte[] req =  Opcodes_InputOutputAnalogOutputScalingSet;

            // Prepare required response length.
            int resplen = 1;

            // Prepare telecommand data stream.
            ByteStream sreq = new ByteStream( req );

            // Insert additional telecommand data.
            sreq.Put( (uint) Id );

            sreq.Put( (ushort) Scaling );

            // Send packet and receive response.
            ByteStream sresp;
            if( !SendAndReceive( sreq, out sresp, req, resplen ) )
                return false;
           
            // Parse response values from response data.
            try {

                Status = sresp.GetByte();                     // Acquire value for 'Status'.
            }   catch {
            
                return false;           // Failed parsing response.
            }

            // Success.
            return true;
        }


        /// <summary>
        /// The reply is a single byte. No request payload follows the opcode.
        /// </summary>
        public virtual bool NautilusGPIOGetPorts( out byte Ports ) {

            Ports = 0;                    // Prepare default value for 'Ports'.

            // Prepare request opcode array.
            byte[] req =  Opcodes_NautilusGPIOGetPorts;

            // Prepare required response length.
            int resplen = 1;

            // Prepare telecommand data stream. 
            ByteStream sreq = new ByteStream( req );

            // Send packet and receive response.
            ByteStream sresp;
            if( !SendAndReceive( sreq, out sresp, req, resplen ) )
                return false;
           
            // Parse response values from response data.
            try {

                Ports = sresp.GetByte();                      // Acquire value for 'Ports'.
            }   catch {
            
                return false;           // Failed parsing response.
            }

            // Success.
            return true;
        }


    }
}
