/*
 * Reports the rendering quality option, which is fixed at Full: the field is readonly and set only
 * by its initializer.
 */
namespace BRAROTIA.Guitar.Quality
{
    public class QualityManager
    {
        private readonly QualityOption _qualityOption = QualityOption.Full;

        public QualityOption GetQualityOption()
        {
            return _qualityOption;
        }
    }
}
