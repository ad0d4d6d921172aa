/*
 * Implements IPatient as a flat set of settable properties so patient records can be passed as
 * plain data. Every string field is nullable and defaults to null. BirthDate and CreateDate are
 * non-nullable DateTime values that stay DateTime.MinValue when never set, Gender is a short and
 * Id an int, each defaulting to 0.
 */
using System;
using Galmeria.Phoenix.ModuleApi;

namespace Galmeria.Phoenix.Office.NamedPipeImcProxy.Dto;

public sealed class PatientDto : IPatient
{
    public string? Address1 { get; set; }
    public string? Address2 { get; set; }
    public string? Address3 { get; set; }
    public DateTime BirthDate { get; set; }
    public string? City { get; set; }
    public string? Country { get; set; }
    public DateTime CreateDate { get; set; }
    public string? Email { get; set; }
    public string? FirstName { get; set; }
    public short Gender { get; set; }
    public string? HomeTelephone { get; set; }
    public int Id { get; set; }
    public string? Insurance1 { get; set; }
    public string? Insurance2 { get; set; }
    public string? LastName { get; set; }
    public string? MobileTelephone { get; set; }
    public string? Number { get; set; }
    public string? Physician { get; set; }
    public string? PostalCode { get; set; }
    public string? Referral { get; set; }
    public string? SSNumber { get; set; }
    public string? Title { get; set; }
    public string? WorkTelephone { get; set; }
}
