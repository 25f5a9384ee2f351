using System.Linq;
using SDR;
using Xunit;

public class AgcTests
{
    // Runs a block of equal real samples (imag 0) through the AGC and returns the real part.
    static double[] Apply(Agc agc, double value, int length = 1024)
    {
        var real = Enumerable.Repeat(value, length).ToArray();
        agc.ApplyAgc(real, new double[length]);
        return real;
    }

    [Fact]
    public void SetParamIsReadBackAndResetsGain()
    {
        var agc = new Agc();
        agc.SetParam(1024, 1);
        Assert.Equal(0.1, Apply(agc, 0.01)[1023], 12);
        agc.SetParam(1024, 1);
        agc.GetParam(out int sampleMaxCount, out int applyTime);
        Assert.Equal((1024, 1), (sampleMaxCount, applyTime));
        Assert.Equal(0.01, Apply(agc, 0.01)[1022], 12);
    }

    [Fact]
    public void ApplyAgcRisesByMovingAverageAndDropsAtOnce()
    {
        var agc = new Agc();
        agc.SetParam(1024, 64);
        Assert.Equal(0.05 * 65 / 64, Apply(agc, 0.05)[1023], 12);
        Assert.Equal(0.1, Apply(agc, 1.0)[1023], 12);
    }

    [Theory]
    [InlineData(-0.5, 1024, 1024, -0.1)]  // negative peaks count
    [InlineData(0.01, 2048, 1024, 0.1)]   // a longer block is scaled to its end
    [InlineData(0.01, 512, 256, 0.1)]     // a shorter block is not overrun
    public void ApplyAgcTakesAbsolutePeakOverWholeBlock(double value, int length, int sampleMaxCount, double expected)
    {
        var agc = new Agc();
        agc.SetParam(sampleMaxCount, 1);
        Assert.Equal(expected, Apply(agc, value, length)[length - 1], 12);
    }

    [Fact]
    public void SmallPeakPinsGainAtMaxGain()
    {
        var agc = new Agc();
        agc.SetParam(1024, 1);
        // Peak 1e-8 (under 0.000001): the gain is pinned at maxGain, 1e6, not 0.1 / 1e-8.
        Assert.Equal(0.01, Apply(agc, 1e-8)[1023], 12);
    }
}
