/*
 * Tests Metax helper rules: CBOR serialization of string-typed values, converter formula parsing
 * and precedence, rejection of malformed formulas, and typed slot values in the UDA workflow
 * builder.
 */
using Syrora.MpHal.MetaxRuntimeModel.Cbor;
using Syrora.MpHal.MetaxRuntimeModel.Exceptions;
using Syrora.MpHal.MetaxRuntimeModel.Expressions;
using Syrora.MpHal.MetaxRuntimeModel.Uda;
using Syrora.MpHal.MetaxRuntimeModel.Uda.Xml;

namespace DeviceLayer.Protocols.Tests;

public class MetaxRuleTests
{
    [Fact]
    public void Cbor_serializer_turns_numeric_text_into_integers_and_hex_text_into_bytes_and_refuses_other_types()
    {
        var data = new Dictionary<string, object> { ["7"] = "h'0AFF'", ["name"] = "70000" };

        byte[] cbor = CborSerializer.Serialize(data);

        // {7: h'0AFF', "name": "70000"}: the key "7" fits a ushort, "70000" does not.
        Assert.Equal(new byte[] { 0xA2, 0x07, 0x42, 0x0A, 0xFF, 0x64, (byte)'n', (byte)'a', (byte)'m', (byte)'e',
                                  0x65, (byte)'7', (byte)'0', (byte)'0', (byte)'0', (byte)'0' }, cbor);
        var decoded = CborSerializer.Deserialize(cbor);
        // The byte string decodes back to its h'...' text form under the text key "7".
        Assert.Equal("h'0AFF'", decoded["7"]);
        // Arrays of doubles are not serializable; TrySerialize returns false rather than throwing.
        Assert.False(CborSerializer.TrySerialize(new Dictionary<string, object> { ["d"] = new[] { 1.5 } }, out _));
    }

    /// <summary>
    /// Traces: (8-3)-2=3. With x=4: -4*2+1=-7. With x=2: max(2,3)=3, shifted left by 1 gives 6.
    /// With x=7: &amp; binds tighter than |, so 7&amp;3=3 and 16|3=19. With x=-1: the unsigned
    /// shift of 32 set bits by 28 gives 15.
    /// </summary>
    [Theory]
    [InlineData("8-3-2", 0, 3)]
    [InlineData("-x*2+1", 4, -7)]
    [InlineData("max(x,3)<<1", 2, 6)]
    [InlineData("0x10|x&3", 7, 19)]
    [InlineData("x>>>28", -1, 15)]
    public void Converter_formulas_follow_operator_precedence(string formula, double input, double expected)
    {
        var function = LambdaExpressionBuilder.CreateLambdaExpression(formula).Compile();

        Assert.Equal(expected, function(input));
    }

    [Fact]
    public void Malformed_converter_formula_is_rejected()
    {
        // One formula has an unclosed parenthesis; the other uses an unknown operator.
        Assert.Throws<ParserException>(() => LambdaExpressionBuilder.CreateLambdaExpression("x*(2+"));
        Assert.Throws<ParserException>(() => LambdaExpressionBuilder.CreateLambdaExpression("x $ 2"));
    }

    [Fact]
    public void Workflow_version_and_date_time_slot_values_are_parsed_to_their_kinds()
    {
        var builder = new UdaWorkflowBuilderFactory().Create();
        // The header's FirstStep names the return step added next.
        builder.AddHeaderInfo(new UdaXmlRoot { FirstStep = "end" });
        builder.AddReturn(new StepXmlNode { Name = "end" });

        builder.AddInput(new InputXmlNode { Name = "v", Kind = KindType.Version, Value = "1.2.3" });
        builder.AddLocal(new LocalXmlNode { Name = "d", Kind = KindType.DateTime, Value = "2020-01-02T03:04:05" });

        // Parameters come back in the order added: the input first, then the local.
        var parameters = builder.BuildOutput().GetParameters().ToList();
        Assert.Equal(new Version(1, 2, 3), parameters[0].Value);
        Assert.Equal(new DateTime(2020, 1, 2, 3, 4, 5), parameters[1].Value);
    }
}
