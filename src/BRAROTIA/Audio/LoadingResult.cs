/*
 * Immutable result of an audio load: success with an empty description, or failure with a message.
 * It can only be built through the three static factories.
 */
namespace BRAROTIA.Audio
{
    public sealed class LoadingResult
    {
        private readonly bool _isSuccess;
        private readonly string _description;

        private LoadingResult(bool isSuccess, string description)
        {
            _isSuccess = isSuccess;
            _description = description;
        }

        public static LoadingResult Ok()
        {
            return new LoadingResult(true, string.Empty);
        }

        public static LoadingResult Error(string description)
        {
            return new LoadingResult(false, description);
        }

        public static LoadingResult AlreadyLoadingError(string description)
        {
            // For example, AlreadyLoadingError("sampler") gives the description "Already loading.
            // sampler". IsSuccess is false, the same as for Error.
            return new LoadingResult(false, "Already loading. " + description);
        }

        public bool IsSuccess()
        {
            return _isSuccess;
        }

        public string GetDescription()
        {
            return _description;
        }
    }
}
