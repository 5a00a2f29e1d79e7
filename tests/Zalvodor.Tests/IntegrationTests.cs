/*
 * Feeds disk raw data and alert history answers to RpcCommMgr.CallBack and checks that the
 * DiskHealthManager singleton fills its SMART, SCSI and alert lists. It also checks that one
 * update event is raised for each accepted answer. A later answer with a nonzero status leaves the
 * lists and counts as they were. The handlers are attached to static events, so they are removed
 * in finally to keep them out of other tests.
 */
using System;
using System.Linq;
using DkUserCtrl;
using Xunit;
using Zalvodor.Core;

namespace Zalvodor.Tests
{
    /// <summary>
    /// What the knot's screens read from the managers: the disk health details and disk report screens take the
    /// engine's raw disk data and alert history answers from DiskHealthManager.
    /// </summary>
    [Collection("Engine")]
    public class IntegrationTests
    {
        [Fact]
        public void Raw_disk_data_and_alert_history_answers_reach_the_lists_the_disk_screens_read()
        {
            var manager = DiskHealthManager.GetInstance();
            int rawUpdates = 0, historyUpdates = 0;
            UpdateEventHandler onRaw = (s, e) => rawUpdates++;
            UpdateEventHandler onHistory = (s, e) => historyUpdates++;
            DiskHealthManager.OnUpdatedDiskRawData += onRaw;
            DiskHealthManager.OnUpdatedAlertHistoryData += onHistory;
            try
            {
                // Two SMART entries for one disk and a SCSI entry for another; the Temperature
                // entry has no Worst or Threshold element.
                RpcCommMgr.CallBack("localhost", 0x2214, "<DiskRawData>"
                    + "<SMARTDetails><GUID>{D0}</GUID><ID>5</ID><Attribute>Reallocated Sectors Count</Attribute><Value>100</Value><Worst>99</Worst><Threshold>36</Threshold></SMARTDetails>"
                    + "<SMARTDetails><GUID>{D0}</GUID><ID>194</ID><Attribute>Temperature</Attribute><Value>40</Value></SMARTDetails>"
                    + "<SCSIDetail><GUID>{D1}</GUID><Attribute>Read errors</Attribute><Corrected>3</Corrected><Uncorrected>0</Uncorrected></SCSIDetail></DiskRawData>");
                Assert.Equal(new uint[] { 5, 194 }, manager.smartDetailsList.Select(d => d.ID));
                // Threshold is read from the first entry, the only one that carries it.
                Assert.Equal(36u, manager.smartDetailsList[0].Threshold);
                // Joining GUID and Corrected count for every SCSI entry gives a single string,
                // which shows that exactly one entry was read.
                Assert.Equal("{D1}|3", string.Join("", manager.scsiDetailsList.Select(d => d.GUID + "|" + d.Corrected)));

                RpcCommMgr.CallBack("localhost", 0x2215, "<AlertHistory><Alert><DateTime>2026-12-18T08:30:00</DateTime><Level>Warning</Level>"
                    + "<Description>Temperature above 55 C</Description></Alert></AlertHistory>");
                var alert = manager.alertHistoryList.Single();
                // DateTime equality compares ticks only, so the parsed time matches regardless of
                // its Kind.
                Assert.Equal(new DateTime(2026, 12, 18, 8, 30, 0), alert.DateTime);
                Assert.Equal("Warning", alert.Level);

                // A failed answer keeps what the screens show.
                RpcCommMgr.CallBack("localhost", 0x2214, "<DiskRawData><Status>4</Status></DiskRawData>");
                // The status answer did not replace the SMART list, and the counts show it raised
                // no update event.
                Assert.Equal(2, manager.smartDetailsList.Count);
                Assert.Equal(new[] { 1, 1 }, new[] { rawUpdates, historyUpdates });
            }
            finally
            {
                DiskHealthManager.OnUpdatedDiskRawData -= onRaw;
                DiskHealthManager.OnUpdatedAlertHistoryData -= onHistory;
            }
        }
    }
}
