/*
 * Remap maps a value linearly from the range from1 to to1 onto from2 to to2 without clamping, so
 * Remap(3.5, 5, 2, 0, 1) gives 0.5.
 */
using UnityEngine;

namespace Extensions
{
    public static class Math
    {
        public static float Remap(this float value, float from1, float to1, float from2, float to2)
        {
           
            // normaliseValue = (value - min)/(max - min)
            // outputValue = normalised*(outputMax - outputMin) + outputMin
            
            var normalised = (value - from1) / (to1 - from1);

            var output = normalised * (to2 - from2) + from2;
            return output;
        }

        
    }
}
