using System;
using System.Linq;

namespace SDR
{
    public class Agc
    {
        const double maxGain = 1000000.0;                // Limits the max in signal amplitude
        const double targetLevel = 0.1;                    // Out signal amplitude max
        // Average calculation variables
        int applyTime = 64;                            // Moving average time constant for the AGC signal amplitude [See Also: sampleMaxCount]
        int sampleMaxCount = 16000;                    // AGC signal amplitude maximum measurement interval               [See Also: applyTime]
        // Signal Amplitude Estimate variables		
        int sampleCount;
        double max;
        double gain = 1.0;
        double accGain = 64.0;

        // Set AGC constant
        //      sample_max_count
        //              AGC signal amplitude maximum measurement interval.
        //              Specify the amplitude maximum of the sampleMaxCount sample.
        //      applyTime
        //              Moving average time constant for the AGC signal amplitude
        //              This becomes a time constant that follows the signal amplitude.
        //              High values make fatter after amplitude maximum.
        //              Small value then quickly returns from amplitude maximum. But distortion is generated.
        public void SetParam(int sample_max_count, int applyTime)
        {
            this.sampleMaxCount = sample_max_count;
            this.applyTime = applyTime;
            gain = 1.0;
            // Keeps accGain equal to applyTime * gain, which the averaging step relies on.
            accGain = applyTime * gain;
            sampleCount = 0;
            max = 0.0;
        }
        // Get the AGC parameter
        public void GetParam(out int sample_max_count, out int applyTime)
        {
            sample_max_count = this.sampleMaxCount;
            applyTime = this.applyTime;
        }

        // AGC processing function                                                                                  
        public void ApplyAgc(double[] real, double[] imag)
        {
            for (int i = 0; i < real.Length; i++)
            {
                // Max find real and imag.
                if (Math.Abs(real[i]) > max) max = Math.Abs(real[i]);
                if (Math.Abs(imag[i]) > max) max = Math.Abs(imag[i]);
                // Signal amplitude estimation.
                if (++sampleCount >= sampleMaxCount)
                {
                    double temp;
                    // Silence or near-zero peaks would blow up targetLevel / max, so the gain is
                    // pinned at maxGain.
                    if (max < 0.000001) temp = maxGain;
                    else temp = Math.Min(targetLevel / max, maxGain);
                    // Gain drops at once when a louder block needs less gain, but rises only by
                    // the moving average. accGain holds applyTime times the gain, so a new
                    // measurement moves the gain by 1/applyTime of the gap. Example: applyTime 64,
                    // gain 1, temp 2 gives accGain 65 and gain about 1.016.
                    if (temp < accGain / applyTime) accGain = temp * applyTime;
                    else accGain = accGain - accGain / applyTime + temp;
                    gain = accGain / applyTime;
                    sampleCount = 0;
                    // The peak restarts for each measurement interval of sampleMaxCount samples.
                    max = 0;

                }
                // Apply.
                real[i] *= gain;
                imag[i] *= gain;
            }
        }
    }
}
