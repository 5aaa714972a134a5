using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace BRAROTIA.Audio.Internal.Android
{
    /// <summary>
    /// Copies packaged audio files to the data folder, where the native units read them:
    /// game_audio/sampler/PATH and game_audio/sampling_synth/PATH. Each unit has its own folder,
    /// so removing unused files of one never touches the other's.
    /// </summary>
    public class ExtractorImpl
    {
        public class Request
        {
            public readonly string TargetDirectory;
            public readonly List<string> ResourceFiles;

            public Request(string targetDirectory, List<string> resourceFiles)
            {
                TargetDirectory = targetDirectory;
                ResourceFiles = resourceFiles;
            }
        }

        public class Job
        {
            private volatile ExtractorStatus _status = ExtractorStatus.InProgress;

            public ExtractorStatus GetStatus()
            {
                return _status;
            }

            internal void Finish(ExtractorStatus status)
            {
                _status = status;
            }
        }

        private const string ExtractionFolder = "game_audio";

        public Request CreateRequestForSamplerFiles(List<string> resourcePaths, List<string> diskPaths)
        {
            return new Request(GetTargetDirectory("sampler"), resourcePaths);
        }

        public Request CreateRequestForSamplingSynthFiles(List<string> resourceFiles, List<string> diskFiles)
        {
            return new Request(GetTargetDirectory("sampling_synth"), resourceFiles);
        }

        /// <summary>
        /// Deletes the files of earlier extractions into the request's folder that the request
        /// does not list.
        /// </summary>
        public void RemoveUnusedFiles(Request request)
        {
            if (!Directory.Exists(request.TargetDirectory)) return;
            foreach (var file in Directory.GetFiles(request.TargetDirectory, "*", SearchOption.AllDirectories))
            {
                var relativePath = Path.GetRelativePath(request.TargetDirectory, file).Replace('\\', '/');
                if (!request.ResourceFiles.Contains(relativePath)) File.Delete(file);
            }
        }

        /// <summary>
        /// Copies each packaged file that is missing on disk or differs in size. A missing packaged
        /// file ends the job with Error.
        /// </summary>
        public Job Extract(Request request)
        {
            var job = new Job();
            try
            {
                foreach (var resourceFile in request.ResourceFiles)
                {
                    var source = new FileInfo(Path.Combine(Application.streamingAssetsPath, resourceFile));
                    var target = new FileInfo(Path.Combine(request.TargetDirectory, resourceFile));
                    if (target.Exists && target.Length == source.Length) continue;
                    Directory.CreateDirectory(target.DirectoryName);
                    source.CopyTo(target.FullName, true);
                }
                job.Finish(ExtractorStatus.Success);
            }
            catch (IOException e)
            {
                Debug.LogError("Extraction failed: " + e.Message);
                job.Finish(ExtractorStatus.Error);
            }
            return job;
        }

        private static string GetTargetDirectory(string unitFolder)
        {
            return Path.Combine(Application.persistentDataPath, ExtractionFolder, unitFolder);
        }
    }
}
