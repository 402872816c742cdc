/*
 * Drives RDService and InputParam directly, without the network. The "service" collection is
 * shared with RequestTests, so xUnit never runs these tests in parallel with the requests that
 * also use the static capture list.
 */
using PrecisionRDServiceHelper;
using PrecisionRDServiceHelper.BiometricCapture;
using Xunit;

namespace NorvoRa.Tests
{
    /// <summary>
    /// The rules that the requests rest on: tokens, request parsing and validation, forming data.
    /// </summary>
    [Collection("service")]
    public class RDServiceTests
    {
        [Fact]
        public void Token_IsTheHexSha256OfTheTxno_AndAnEmptyTxnoFormsNone()
        {
            RDService service = new RDService();

            Assert.Equal(0, service.ValidateToken(ServiceFixture.Token("tx"), "tx"));
            // The comparison is exact and the hex is lower-case, so the upper-case form is
            // refused.
            Assert.NotEqual(0, service.ValidateToken(ServiceFixture.Token("tx").ToUpperInvariant(), "tx"));
            Assert.Equal(0, service.FormInternalToken("tx"));
            Assert.Equal(ServiceFixture.Token("tx"), service.GetInternalToken());
            // An empty txno returns ONE, and no token is formed.
            Assert.NotEqual(0, new RDService().FormInternalToken(""));
        }

        [Fact]
        public void ParseString_ReadsTheRequestsAttributes()
        {
            InputParam input = new InputParam();
            input.parseString("<Req RequestType=\"CAPTURE\" CaptureComponent=\"LOCAL_CAPTURE\" fCount=\"3\" FingerID=\"4,10,1\" IsGUIRequired=\"X\" txno=\"a\" tkn=\"b\"/>");

            Assert.Equal(Constant.Request_Type.CAPTURE, input.RequestType);
            Assert.Equal(Constant.Capture_Component.CAPTURE_COMPONENT_LOCAL_CAPTURE, input.CaptureCompnent);
            // The list keeps the request's order, not numeric order.
            Assert.Equal(new[] { 4, 10, 1 }, input.FingerID);
            Assert.Equal("3", input.fCount);
            Assert.Equal("X", input.IsGUIRequired);
            Assert.Equal("a", input.txno);
            Assert.Equal("b", input.tkn);
        }

        [Fact]
        public void ValidateParameter_RefusesAnUnknownComponent()
        {
            InputParam input = new InputParam();
            // "USB" matches no description, so Find leaves -1 in CaptureCompnent.
            input.parseString("<Req RequestType=\"DEVICE_READY\" CaptureComponent=\"USB\"/>");

            PBException refused = Assert.Throws<PBException>(() => input.validateparameter(input.RequestType, input.CaptureCompnent));
            Assert.Equal(ErrorCode.INVALID_REQUEST_PARAM, refused.ErrorCode);
        }

        [Fact]
        public void FormUIDAIData_WithNothingCaptured_Fails()
        {
            // Captures live in a static list that all instances share, so the captures of earlier
            // tests are cleared first; otherwise Data would not be empty.
            new RDService().NClearUIDAIData();
            OutputParam output = new RDService().NFormUIDAIData(new InputParam { txno = "t" });

            // NFormUIDAIData reports 710 here but still echoes txno.
            Assert.NotEqual(Constant.CAPTURE_SUCCESS, output.ErrorCode);
            Assert.Equal("t", output.txno);
            Assert.Equal("", output.Data);
        }
    }
}
