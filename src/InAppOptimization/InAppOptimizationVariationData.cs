/*
 * Immutable record of a resolved variation in one of two forms made by the factory methods. The
 * local form carries only the variation string; the non-local form also carries the test key, test
 * id, user group key and endpoint version. The constructor requires the variation in both forms
 * and the four test fields in the non-local form. Each test-field getter throws when the instance
 * is local, so callers check IsLocal first, as the storage's Save does.
 */
using System;
using BRAROTIA.GameEvent;
using Newtonsoft.Json.Linq;
using UnityEngine.Assertions;
using Utils;

namespace InAppOptimization
{
    [Serializable]
    public class InAppOptimizationVariationData : InAppOptimizationVariation
    {
        private const string ErrorMessage = "Local variation does not contains this field. Checkout IsLocal() documentation.";

        private readonly bool _local;
        private readonly string _variation;
        private readonly string _testKey;
        private readonly string _testId;
        private readonly string _userGroupKey;
        private readonly string _endPointVersion;

        /// <summary>
        /// Private, so instances come only from CreateLocal and CreateNonLocal.
        /// </summary>
        private InAppOptimizationVariationData(bool local, string variation, string testKey, string testId, string userGroupKey, string endPointVersion)
        {
            Precondition.CheckNotNull(variation);
            _variation = variation;
            _local = local;

            // The test fields are checked only for the non-local form; the local form stores nulls
            // in them.
            if (!local)
            {
                Precondition.CheckNotNull(testKey);
                Precondition.CheckNotNull(testId);
                Precondition.CheckNotNull(userGroupKey);
                Precondition.CheckNotNull(endPointVersion);
            }

            _testKey = testKey;
            _testId = testId;
            _userGroupKey = userGroupKey;
            _endPointVersion = endPointVersion;
        }

        public static InAppOptimizationVariationData CreateLocal(string variation)
        {
            return new InAppOptimizationVariationData(true, variation, null, null, null, null);
        }

        public static InAppOptimizationVariationData CreateNonLocal(string variation, string testKey, string testId, string userGroupKey, string endPointVersion)
        {
            Precondition.CheckNotNull(testKey);
            Precondition.CheckNotNull(testId);
            Precondition.CheckNotNull(userGroupKey);
            Precondition.CheckNotNull(endPointVersion);
            Precondition.CheckNotNull(variation);
            return new InAppOptimizationVariationData(false, variation, testKey, testId, userGroupKey, endPointVersion);
        }

        /// <summary>
        /// If IsLocal() then GetTestKey(), GetTestId(), GetUserGroupKey() and GetEndPointVersion() functions will throw an exception.
        /// </summary>
        public bool IsLocal()
        {
            return _local;
        }

        public string GetTestKey()
        {
            if (_local)
            {
                // Throws rather than returning the null that the local form stores.
                throw new Exception(ErrorMessage);    
            }
            return _testKey;
        }

        public string GetTestId()
        {
            if (_local)
            {
                throw new Exception(ErrorMessage);
            }
            return _testId;
        }

        public string GetUserGroupKey()
        {
            if (_local)
            {
                throw new Exception(ErrorMessage);
            }
            return _userGroupKey;
        }

        public string GetVariation()
        {
            return _variation;
        }

        public string GetEndPointVersion()
        {
            if (_local)
            {
                throw new Exception(ErrorMessage);
            }
            return _endPointVersion;
        }
    }
}
