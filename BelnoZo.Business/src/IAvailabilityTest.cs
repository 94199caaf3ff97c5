/*
 * Contract for a test that maps service information strings to an AvailabilityStatus.
 */
using System.Collections.Generic;

namespace BelnoZo.Business
{
    public interface IAvailabilityTest
    {
        AvailabilityStatus testAvailability(Dictionary<string, string> ServiceInfo);
    }
}
