/*
 * Lists application attachment kinds, written to JSON by member name through the converter
 * attribute.
 */
using System.Text.Json.Serialization;

namespace CertAdmin.Domain.Utility;

[JsonConverter(typeof(JsonStringEnumConverter))]
public enum ApplicationAttachmentKind
{
    Vedlegg,
    Kursbevis,
    Eksamensbevis,
    PersonSertifikat,
    Portrett
}
