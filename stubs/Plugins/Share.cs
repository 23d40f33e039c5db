// Stand-in for the Plugin.Share package: the share sheet is standard output.
using System;
using System.Threading.Tasks;
using Plugin.Share.Abstractions;

namespace Plugin.Share.Abstractions
{
    public class ShareMessage
    {
        public string Text { get; set; }
        public string Url { get; set; }
    }
}

namespace Plugin.Share
{
    public static class CrossShare
    {
        public static ShareImplementation Current { get; } = new ShareImplementation();
    }

    public class ShareImplementation
    {
        /// <summary>Prints "share: TEXT URL" (the parts present), as the share sheet receives it.</summary>
        public Task<bool> Share(ShareMessage message)
        {
            var body = string.Join(" ", new[] { message.Text, message.Url }).Trim();
            Console.WriteLine($"share: {body}");
            return Task.FromResult(true);
        }
    }
}
