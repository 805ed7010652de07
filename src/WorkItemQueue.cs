using System;
using System.Collections;

using Sydavan.ClientMgt;


/// <summary>
/// Implements the IEqualityComparer interface for the hashtable for the WorkItemQueue class.
/// </summary>
internal class WorkItemComparer : IEqualityComparer
{
    public int Compare(object x, object y)
    {
        int result;   
        Type xType = null, yType = null;

        if (x == null)
            throw new ArgumentNullException("x");

        if (y == null)
            throw new ArgumentNullException("y");

        xType = x.GetType();
        if (!typeof(WorkItem).IsAssignableFrom(xType))
            throw new ArgumentException("WorkItem expected", "x");

        yType = y.GetType();
        if (!typeof(WorkItem).IsAssignableFrom(yType))
            throw new ArgumentException("WorkItem expected", "y");

        if (xType != yType)
            return 1;

        if (((WorkItem)x).IsEquivalentRequest(y))
            result = 0;
        else
            result = 1;

        return result;
    }

    /// <summary>
    /// Items of different runtime types are never equal, so an IsEquivalentRequest override may
    /// cast its argument to its own type without checking. Null or non-WorkItem arguments throw
    /// rather than compare unequal.
    /// </summary>
    public bool Equals(object x, object y)
    {
        bool result;   
        Type xType = null, yType = null;

        if (x == null)
            throw new ArgumentNullException("x");

        if (y == null)
            throw new ArgumentNullException("y");

        xType = x.GetType();
        if (!typeof(WorkItem).IsAssignableFrom(xType)) 
            throw new ArgumentException("WorkItem expected", "x");

        yType = y.GetType();
        if (!typeof(WorkItem).IsAssignableFrom(yType))
            throw new ArgumentException("WorkItem expected", "y");

        if (xType != yType)
            return false;

        if (((WorkItem)x).IsEquivalentRequest(y))
            result = true;
        else
            result = false;

        return result;
    }

    public int GetHashCode(object obj)
    {
        if (obj == null)
            throw new ArgumentNullException("obj");

        if (!typeof(WorkItem).IsAssignableFrom(obj.GetType()))
            throw new ArgumentException("WorkItem expected", "obj");

        return ((WorkItem)obj).GetRequestHashCode();
    }
}



/// <summary>
/// Implements a queue to hold requests for communicating with the client that need to be serialized.
/// </summary>
/// <remarks>The client can only handle one interaction request at a time, except for the StateChange
/// watching thread.  Therefore, we need to prevent multiple threads from interacting with the client
/// in order to avoid the API handing back a 'busy' error code.
/// In order to decide which interaction requests can be serialized and which cannot, the client
/// should call RequiresExecutionSerialization on the WorkItem to find out.  All client-interaction
/// WorkItems should return "true" except for the WaitForHostChange work item, which can proceed
/// without waiting for other WorkItems to finish.
/// Note that the WaitForHostChange work items must also be serialized with respect to each other.
/// If they were allowed to operate concurrently, it could lead different hosts to have
/// incorrect information about new local SYDAVAN hosts that have just come "on-line".
/// </remarks>
internal class WorkItemQueue : Queue
{
    // Implement this with a hashtable as well, so that equivalent work items can be
    // found in O(1).
    private Hashtable lookupTable;


    /// <summary>
    /// Instantiates a new WorkItemQueue object and initializes the underlying hashtable.
    /// </summary>
    public WorkItemQueue()
    {
        WorkItemComparer comparer = new WorkItemComparer();

        // The table keys work items by equivalence, through WorkItemComparer, rather than by
        // reference.
        lookupTable = new Hashtable(comparer);
    }

    /// <summary>
    /// Adds a workitem to the queue.  If an equivalent work item is already in the queue,
    /// then the new workitem will not be added to the queue; instead it will get attached to the
    /// existing one in the queue, and its results will get populated after the original workitem
    /// completes.
    /// </summary>
    /// <param name="obj">The work item to add to the queue.</param>
    public override void Enqueue(object obj)
    {
        object queueWorkItemObj = null;

        // Finds an equivalent queued item even though obj itself was never added. The Hashtable
        // indexer gives null for a missing key and throws for a null one.
        queueWorkItemObj = lookupTable[obj];
        // A merged item is never put in the queue itself; it can be reached only through
        // NextEquivalentWorkItem on the item found.
        if (queueWorkItemObj != null)
        {
            // Need to attach the asynchronous callback to the existing work item.
            ((WorkItem)queueWorkItemObj).AddEquivalentWorkItem((WorkItem)obj);
        }
        else
        {
            // Didn't find an equivalent queue item.  Add the new work item.
            lookupTable.Add(obj, obj);
            // The item goes into both the table and the queue; Dequeue takes it out of both,
            // keeping the two in step.
            base.Enqueue(obj);
        }
    }

    /// <summary>
    /// Removes the item at the front of the queue.
    /// </summary>
    /// <exception cref="InvalidOperationException">The queue is empty.</exception>
    public override object Dequeue()
    {
        object retVal = null;

        retVal = base.Dequeue();
        // Dropped from the table as it leaves the queue, so a later equivalent request is queued
        // afresh rather than chained to one already being worked. An empty queue throws before the
        // table is touched.
        lookupTable.Remove(retVal);

        return retVal;
    }
}
