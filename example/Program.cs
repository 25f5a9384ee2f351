/*
 * Feeds a complex tone through an Agc in 20 blocks, printing each block's peak before and after.
 */
using System;
using System.Linq;
using SDR;

// A complex tone of the given amplitude, run through the AGC in blocks of 1024 samples.
double amplitude = args.Length > 0 ? double.Parse(args[0]) : 0.01;
var agc = new Agc();
agc.SetParam(args.Length > 1 ? int.Parse(args[1]) : 1024, args.Length > 2 ? int.Parse(args[2]) : 4);
agc.GetParam(out int sampleMaxCount, out int applyTime);
Console.WriteLine($"sampleMaxCount {sampleMaxCount}, applyTime {applyTime}");
// n keeps counting across blocks, so the tone's phase runs on without a jump.
for (int block = 0, n = 0; block < 20; block++)
{
    var real = new double[1024];
    var imag = new double[1024];
    for (int i = 0; i < 1024; i++, n++)
    {
        real[i] = amplitude * Math.Cos(0.1 * n);
        imag[i] = amplitude * Math.Sin(0.1 * n);
    }
    // Measured before ApplyAgc, which rescales the arrays in place.
    double before = real.Concat(imag).Max(Math.Abs);
    agc.ApplyAgc(real, imag);
    Console.WriteLine($"block {block}: peak in {before:G4}, out {real.Concat(imag).Max(Math.Abs):G4}");
}
