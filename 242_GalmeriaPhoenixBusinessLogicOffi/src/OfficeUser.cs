/*
 * Data contract for one user that serializes its id, name, Data string and module id. SaveUser
 * takes it and returns it.
 */
using System;
using System.Runtime.Serialization;
using Galmeria.Phoenix;

namespace Galmeria.Phoenix.BusinessLogic.Office
{
  [DataContract]
  public class OfficeUser
  {
    [DataMember]
    public OfficeUserId UserId { get; set; }

    [DataMember]
    public String Name { get; set; }

    [DataMember]
    public String Data { get; set; }

    [DataMember]
    public Int32 ModuleId { get; set; }
  }
}
