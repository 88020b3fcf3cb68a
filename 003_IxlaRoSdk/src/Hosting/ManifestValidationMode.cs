/*
 * Strict is the first member, so it is the enum's default value.
 */
namespace IxlaRo.Sdk.Hosting;

public enum ManifestValidationMode
{
    Strict,
    Lenient
}
