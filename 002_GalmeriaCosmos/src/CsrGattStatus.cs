/*
 * Lists the status codes a GATT operation can report as 16-bit values, in one block counting up
 * from 0x00 to 0x21 and another from 0x7F73 to 0x7F81. SUCCESS and TIMEOUT are aliases sharing the
 * values of success and timeout, so they compare equal, and Enum.ToString on either value may
 * return either spelling.
 */
using System;

namespace Galmeria.Cosmos {
  internal enum CsrGattStatus : UInt16 {
    success = 0x00,
    invalid_handle = 0x01,
    read_not_permitted = 0x02,
    write_not_permitted = 0x03,
    invalid_pdu = 0x04,
    insufficient_authentication = 0x05,
    request_not_supported = 0x06,
    invalid_offset = 0x07,
    insufficient_authorization = 0x08,
    prepare_queue_full = 0x09,
    attr_not_found = 0x0A,
    not_long = 0x0B,
    insufficient_encr_key_size = 0x0C,
    invalid_length = 0x0D,
    unlikely_error = 0x0E,
    insufficient_encryption = 0x0F,
    unsupported_group_type = 0x10,
    insufficient_resources = 0x11,
    application_error = 0x12,

    /// <summary>
    /// Numbering continues from application_error without a gap up to peer_aborted at 0x21.
    /// </summary>
    initialising = 0x13,
    failure = 0x14,
    att_reg_failure = 0x15,
    att_db_failure = 0x16,
    max_connections = 0x17,
    abnornal_disconnection = 0x18,
    link_loss = 0x19,
    mtu_already_exchanged = 0x1A,
    value_mismatch = 0x1B,
    rej_psm = 0x1C,
    rej_security = 0x1D,
    key_missing = 0x1E,
    connection_timeout = 0x1F,
    retrying = 0x20,
    peer_aborted = 0x21,

    device_not_found = 0x7F73,
    sign_failed = 0x7F74,
    busy = 0x7F75,
    timeout = 0x7F76,
    invalid_mtu = 0x7F77,
    invalid_uuid = 0x7F78,
    success_more = 0x7F79,
    success_sent = 0x7F7A,
    invalid_cid = 0x7F7B,
    invalid_db = 0x7F7C,
    db_full = 0x7F7D,
    invalid_phandle = 0x7F7E,
    invalid_permissions = 0x7F7F,
      // Names the callers use.
      SUCCESS = success, TIMEOUT = timeout, LL_CONNECTION_PENDING = 0x7F80, UNKNOWN_REQUEST = 0x7F81,
  }
}
