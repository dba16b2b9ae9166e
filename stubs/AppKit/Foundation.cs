// Stand-in for Xamarin.Mac's Foundation namespace: AppKit and macOS don't run on this machine.
// Only the types and members that the program calls; the main-thread queue is run by
// AppKit.NSApplication's terminal loop (Host.cs).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Foundation
{
    [AttributeUsage(AttributeTargets.Class)]
    public class RegisterAttribute : Attribute
    {
        public RegisterAttribute(string name) { Name = name; }
        public string Name { get; }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class OutletAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class ActionAttribute : Attribute
    {
        public ActionAttribute(string selector) { Selector = selector; }
        public string Selector { get; }
    }

    public class NSObject : IDisposable
    {
        public NSObject() { }
        public NSObject(IntPtr handle) { Handle = handle; }

        public IntPtr Handle { get; }

        /// <summary>Queues the action for the main loop, which runs it in posting order.</summary>
        public void BeginInvokeOnMainThread(Action action) => AppKit.NSApplication.Post(action);

        public virtual void AwakeFromNib() { }

        public virtual void Dispose() { }
    }

    public class NSNumber : NSObject
    {
        public NSNumber(long value) { Value = value; }
        public long Value { get; }
        public int Int32Value => (int)Value;
    }

    public class NSUrl : NSObject
    {
        public NSUrl(string path) { Path = path; }
        public string Path { get; }
    }

    public class NSNotification : NSObject { }

    public class NSIndexSet : NSObject, IEnumerable<nuint>
    {
        readonly SortedSet<nuint> indexes;

        public NSIndexSet(IEnumerable<int> rows) { indexes = new SortedSet<nuint>(rows.Select(r => (nuint)r)); }

        public nuint Count => (nuint)indexes.Count;

        public IEnumerator<nuint> GetEnumerator() => indexes.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
