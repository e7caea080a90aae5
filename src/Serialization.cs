/*
 * Plain data classes for persisted state: registration details in encrypted and plain form, and
 * trial information. TrialInfoSerializable mirrors TrialInfo with the version held as a string and
 * converts in both directions. Its parameterless constructor is what XmlSerializer uses to create
 * it when reading.
 */
using System;

namespace ESharper
{
    /// Required for list serialization
    public class ProtectedRegistrationInformation
    {
        public string name;
        public string key;
    }

    public class RegistrationInformation
    {
        public string name;
        public string key;

        public RegistrationInformation(string name_, string key_)
        {
            name = name_;
            key = key_;
        }
    }

    public class TrialInfo
    {
        public Version version;
        public DateTime firstRun;
        public DateTime lastOrderReminder;
    }

    public class TrialInfoSerializable
    {
        public string version;
        public DateTime firstRun;
        public DateTime lastOrderReminder;

        public TrialInfoSerializable()
        {
        }

        public TrialInfoSerializable(TrialInfo info)
        {
            version = info.version.ToString();
            firstRun = info.firstRun;
            lastOrderReminder = info.lastOrderReminder;
        }

        /// <summary>
        /// Null input maps to null, which InitTrial treats as no trial yet. A malformed version
        /// string makes the Version constructor throw, and InitTrial catches that as a load error.
        /// </summary>
        public static TrialInfo Convert(TrialInfoSerializable s)
        {
            if (s == null)
            {
                return null;
            }

            var info = new TrialInfo();
            info.version = new Version(s.version);
            info.firstRun = s.firstRun;
            info.lastOrderReminder = s.lastOrderReminder;
            return info;
        }
    }
}
