/*
 * Keys naming the carousel experiment and the two variations the launch flow matches.
 */
namespace ABTest.Constantes
{
	public struct IntroCarousel
	{
		public const string ABTestCarouselKey_Android = "carousel_0001";

		public const string VariationControlKey_Android = "control";
		public const string VariationAKey_Android = "carousel_image_2";
	}
}
