using Syrora.SoundStudio.Data;

namespace SoundStudio.Tests
{
    public class CoordinateTests
    {
        [Fact]
        public void Polar_and_cartesian_coordinates_convert_both_ways()
        {
            var polar = new PolarHCPCoordinates2D(2, 90);
            var cartesian = new NormalCartesianCoordinates2D(polar);

            Assert.Equal(2, cartesian.X, 6);
            Assert.Equal(0, cartesian.Y, 6);
            Assert.Equal(90, new PolarHCPCoordinates2D(cartesian).Angle, 6);
        }
    }
}
