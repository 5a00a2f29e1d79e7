/*
 * Holds the engine's schedule as one XmlDocument that the UI reads and edits in place and then
 * sends back whole. The schedule answer from RpcCommMgr.UIUpdate replaces the document outright
 * and marks it loaded. Until then, Root builds an empty Schedule element on demand so getters and
 * setters still work, but SaveSchedule refuses to send it. Every read and write of the document
 * happens under _scheduleLock, and the private helpers are only called while it is held. Jobs are
 * matched by volume GUID and job type, and disks by DiskId.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using Zalvodor.Core;
using Zalvodor.ViewModels;

namespace DkUserCtrl
{
    /// <summary>
    /// Keeps the engine's schedule XML: the feature switches (IntelliMemory, IntelliWrite, fragmentation mitigation,
    /// space reclamation), the disks' detected and user designated types, and per volume and job type the triggers
    /// that exclude times from processing. The UI changes it in place and SaveSchedule sends it back whole.
    /// </summary>
    /// <example>
    /// &lt;Schedule&gt;&lt;IntelliMemoryEnabled&gt;1&lt;/IntelliMemoryEnabled&gt;...
    ///   &lt;Disk&gt;&lt;DiskId&gt;0&lt;/DiskId&gt;&lt;DetectedType&gt;1&lt;/DetectedType&gt;&lt;UserDesignatedType&gt;1&lt;/UserDesignatedType&gt;&lt;/Disk&gt;
    ///   &lt;Job&gt;&lt;VolumeGuid&gt;...&lt;/VolumeGuid&gt;&lt;JobType&gt;0&lt;/JobType&gt;&lt;Triggers&gt;&lt;Trigger&gt;...&lt;/Trigger&gt;&lt;/Triggers&gt;&lt;/Job&gt;
    /// &lt;/Schedule&gt;
    /// </example>
    public class ScheduleManager
    {
        private const uint CMD_REQUEST_SCHEDULE = 0x2221;
        private const uint ID_SCHEDULE_DATA = 0x2231;

        private const string INTELLIMEMORY_ENABLED = "IntelliMemoryEnabled";
        private const string INTELLIWRITE_ENABLED = "IntelliWriteEnabled";
        private const string FRAG_MITIGATION_ENABLED = "FragMitigationEnabled";
        private const string FRAG_MITIGATION = "FragMitigation";
        private const string SPACE_RECLAMATION_ENABLED = "SpaceReclamationEnabled";
        private const string SPACE_RECLAMATION = "SpaceReclamation";

        private static ScheduleManager _instance;

        public static event UpdateEventHandler OnUpdatedScheduleData;

        /// <summary>
        /// Guards _schedule and _isLoaded together, so neither a reader nor SaveSchedule sees the
        /// swap in OnUIUpdate half done.
        /// </summary>
        private readonly object _scheduleLock = new object();
        private XmlDocument _schedule;
        /// <summary>
        /// Set only when the engine's schedule has arrived; it keeps SaveSchedule from sending the
        /// empty document that Root creates.
        /// </summary>
        private bool _isLoaded;

        private ScheduleManager()
        {
            RpcCommMgr.UIUpdate += OnUIUpdate;
        }

        public static ScheduleManager GetInstance()
        {
            if (_instance == null)
            {
                _instance = new ScheduleManager();
            }
            return _instance;
        }

        public uint RequestScheduleData()
        {
            return RpcCommMgr.GetInstance().SendServiceCommand(CMD_REQUEST_SCHEDULE);
        }

        /// <summary>
        /// Sends the schedule, with the UI's changes, to the engine; nothing is sent before the engine's schedule has arrived.
        /// </summary>
        public uint SaveSchedule()
        {
            string xml;
            lock (_scheduleLock)
            {
                if (!_isLoaded)
                    return 0;
                // The XML text is taken under the lock and sent after releasing it, so the remote
                // call does not hold up readers and writers.
                xml = _schedule.OuterXml;
            }
            return RpcCommMgr.GetInstance().DkRpcSaveSchedule(xml);
        }

        #region Exclusion triggers

        /// <summary>
        /// Exclusion spans of the volume's job of the given type (empty when it has none).
        /// </summary>
        public List<ExclusionSpan> GetExclusionSpans(string volumeGuid, DkJobType jobType)
        {
            lock (_scheduleLock)
            {
                // Passing false means that reading never adds a missing job.
                var job = FindJob(volumeGuid, jobType, false);
                var triggers = job == null ? null : job["Triggers"];
                if (triggers == null)
                    return new List<ExclusionSpan>();
                // Only direct children named Trigger count, and each becomes an ExclusionSpan;
                // adding to or removing from the returned list leaves the schedule unchanged.
                return triggers.ChildNodes.OfType<XmlElement>()
                    .Where(t => t.Name == "Trigger")
                    .Select(ExclusionSpan.Parse)
                    .ToList();
            }
        }

        /// <summary>
        /// Replaces the triggers of the volume's job of the given type by the given Triggers element.
        /// </summary>
        public void ReplaceTriggers(string volumeGuid, DkJobType jobType, XElement triggers)
        {
            lock (_scheduleLock)
            {
                // FindJob runs first and creates a missing job; through Root it also makes sure
                // _schedule exists, which ReadNode on the next line needs.
                var job = FindJob(volumeGuid, jobType, true);
                var newTriggers = _schedule.ReadNode(triggers.CreateReader());
                var oldTriggers = job["Triggers"];
                // A job without Triggers gets the new element appended; otherwise the new element
                // takes the old one's place, keeping its position.
                if (oldTriggers == null)
                    job.AppendChild(newTriggers);
                else
                    job.ReplaceChild(newTriggers, oldTriggers);
            }
        }

        private XmlElement FindJob(string volumeGuid, DkJobType jobType, bool create)
        {
            var root = Root();
            // GetElementsByTagName searches all descendants. The first Job wins whose VolumeGuid
            // matches, ignoring case, and whose JobType parses to the requested value.
            foreach (XmlElement job in root.GetElementsByTagName("Job"))
            {
                // Enum.TryParse reads numeric text, such as the integer written for a new job
                // below, as well as member names, so a created job is found again; a missing
                // JobType fails the parse and the job is skipped.
                DkJobType type;
                if (string.Equals(Text(job, "VolumeGuid"), volumeGuid, StringComparison.OrdinalIgnoreCase)
                    && Enum.TryParse(Text(job, "JobType"), out type) && type == jobType)
                    return job;
            }
            if (!create)
                return null;
            var newJob = _schedule.CreateElement("Job");
            SetText(newJob, "VolumeGuid", volumeGuid);
            SetText(newJob, "JobType", ((int)jobType).ToString());
            root.AppendChild(newJob);
            return newJob;
        }

        #endregion

        #region Disk types

        public DISK_TYPE GetDiskDetectedType(int diskId)
        {
            return GetDiskType(diskId, "DetectedType");
        }

        public DISK_TYPE GetDiskUserDesignatedType(int diskId)
        {
            return GetDiskType(diskId, "UserDesignatedType");
        }

        public void SetDiskUserDesignatedType(int diskId, int diskType)
        {
            lock (_scheduleLock)
            {
                var disk = FindDisk(diskId);
                if (disk == null)
                {
                    disk = _schedule.CreateElement("Disk");
                    SetText(disk, "DiskId", diskId.ToString());
                    Root().AppendChild(disk);
                }
                SetText(disk, "UserDesignatedType", diskType.ToString());
            }
        }

        private DISK_TYPE GetDiskType(int diskId, string name)
        {
            lock (_scheduleLock)
            {
                DISK_TYPE type;
                var disk = FindDisk(diskId);
                // A missing disk, a missing element, or text that is neither a member name nor a
                // number all give DISK_TYPE_INVALID.
                if (disk == null || !Enum.TryParse(Text(disk, name), out type))
                    return DISK_TYPE.DISK_TYPE_INVALID;
                return type;
            }
        }

        private XmlElement FindDisk(int diskId)
        {
            // The trimmed DiskId text must equal diskId.ToString() exactly: disk 3 matches "3" but
            // not "03".
            return Root().GetElementsByTagName("Disk").OfType<XmlElement>()
                .FirstOrDefault(d => Text(d, "DiskId") == diskId.ToString());
        }

        #endregion

        #region Feature switches

        public bool IsIntelliMemoryEnabled() { return GetFlag(INTELLIMEMORY_ENABLED); }
        public void SetIntelliMemoryEnabled(bool enabled) { SetValue(INTELLIMEMORY_ENABLED, enabled ? 1 : 0); }

        public bool IsIntelliWritEnabled() { return GetFlag(INTELLIWRITE_ENABLED); }
        public void SetIntelliWritEnabled(bool enabled) { SetValue(INTELLIWRITE_ENABLED, enabled ? 1 : 0); }

        public bool IsFragMitigationEnabled() { return GetFlag(FRAG_MITIGATION_ENABLED); }
        public void SetFragMitigationEnabled(bool enabled) { SetValue(FRAG_MITIGATION_ENABLED, enabled ? 1 : 0); }

        public int GetFragMitigation() { return GetValue(FRAG_MITIGATION); }
        public void SetFragMitigation(int method) { SetValue(FRAG_MITIGATION, method); }

        public bool IsSpaceReclamationEnabled() { return GetFlag(SPACE_RECLAMATION_ENABLED); }
        public void SetSpaceReclamationEnabled(bool enabled) { SetValue(SPACE_RECLAMATION_ENABLED, enabled ? 1 : 0); }

        public int GetSpaceReclamation() { return GetValue(SPACE_RECLAMATION); }
        public void SetSpaceReclamation(int method) { SetValue(SPACE_RECLAMATION, method); }

        /// <summary>
        /// Any nonzero value counts as enabled; a missing or non-numeric element reads as 0 and so
        /// as disabled.
        /// </summary>
        private bool GetFlag(string name)
        {
            return GetValue(name) != 0;
        }

        private int GetValue(string name)
        {
            lock (_scheduleLock)
            {
                int value;
                return int.TryParse(Text(Root(), name), out value) ? value : 0;
            }
        }

        private void SetValue(string name, int value)
        {
            lock (_scheduleLock)
            {
                // Root is evaluated before SetText runs, so _schedule exists when SetText creates
                // a missing element; the value goes directly under the root.
                SetText(Root(), name, value.ToString());
            }
        }

        #endregion

        /// <summary>
        /// The schedule's root element; an empty schedule until the engine's has arrived.
        /// </summary>
        private XmlElement Root()
        {
            // Created only when no schedule has arrived yet.
            if (_schedule == null)
            {
                _schedule = new XmlDocument();
                _schedule.AppendChild(_schedule.CreateElement("Schedule"));
            }
            return _schedule.DocumentElement;
        }

        private static string Text(XmlElement parent, string name)
        {
            var child = parent[name];
            return child == null ? null : child.InnerText.Trim();
        }

        /// <summary>
        /// Only the first direct child of that name is set. A missing one is created by _schedule
        /// and appended, and callers have made sure _schedule exists.
        /// </summary>
        private void SetText(XmlElement parent, string name, string value)
        {
            var child = parent[name];
            if (child == null)
            {
                child = _schedule.CreateElement(name);
                parent.AppendChild(child);
            }
            child.InnerText = value;
        }

        private void OnUIUpdate(object sender, DkUIEventArgs e)
        {
            if (e.CmdId != ID_SCHEDULE_DATA)
                return;
            var root = DataFields.Parse(e);
            if (root == null)
                return;
            // The answer is turned into a new document outside the lock; only the swap is done
            // while holding it.
            var schedule = new XmlDocument();
            schedule.LoadXml(root.ToString(SaveOptions.DisableFormatting));
            lock (_scheduleLock)
            {
                // The whole document is replaced, so UI changes made before this answer and not
                // yet saved are lost.
                _schedule = schedule;
                _isLoaded = true;
            }
            // Raised after the lock is released, so handlers read the new schedule through the
            // locked getters.
            OnUpdatedScheduleData?.Invoke(this, EventArgs.Empty);
        }
    }
}
