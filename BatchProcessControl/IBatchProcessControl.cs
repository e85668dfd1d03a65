/*
 * Public contract for running a batch and for checking a file against a match rule.
 */
using System;

namespace BatchProcessControl
{
    public interface IBatchProcessControl
    {
        String BatchProcessPCTrans(Guid SessionID, Uri DirectoryName, String BatchData);
        String CheckBatchProcess(String FileMatchRuleElement);                                 
    }
}
