namespace BRAROTIA.Guitar.Quality
{
    public class QualityManager
    {
        private readonly QualityOption _qualityOption;

        public QualityManager(QualityOption qualityOption = QualityOption.Full)
        {
            _qualityOption = qualityOption;
        }

        public QualityOption GetQualityOption()
        {
            return _qualityOption;
        }
    }
}
