/*
 * Holds one queued linked-folder job: the server job ID and query, the Outlook folder and its
 * entry ID, the filing folder and the job type.
 */
using System;
using Microsoft.Office.Interop.Outlook;
using daldaTia.IWInterfaces;


namespace teldeRa
{
  public class LinkedFolderJobInfo
  {
    public int RetryCount;
    public int Interval;
    public DateTime StartTime;

    // 1. For POST /Job request.
    public string JobID;
    public string JobQuery;
    public MAPIFolder MAPIFolder;
    public IWFilingFolder FilingFolder;
    public string OutlookFolderName;
    public string MAPIFolderID;
    public LINKED_FOLDER_JOBTYPE JobType;
  }
}
