/*
 * Checks that the exception keeps a well-formed error code, with or without the middle severity
 * segment. Blank text, lowercase segments and a three-digit number are each rejected with an
 * ArgumentException naming errorCode.
 */
using IxlaRo.Sdk.Observability;

namespace IxlaRo.Tests.Sdk;

public class IxlaRoExceptionTests
{
    [Theory]
    [InlineData("CG-MOD-7001")]
    [InlineData("CG-MOD-ERR-7001")]
    public void AcceptsCodesWithAndWithoutTheSeveritySegment(string code)
    {
        Assert.Equal(code, new IxlaRoException(code, "failed").ErrorCode);
    }

    [Theory]
    [InlineData(" ")]
    [InlineData("CG-mod-7001")]
    [InlineData("CG-MOD-701")]
    public void RejectsBlankAndMalformedCodes(string code)
    {
        var ex = Assert.Throws<ArgumentException>(() => new IxlaRoException(code, "failed"));
        Assert.Equal("errorCode", ex.ParamName);
    }
}
