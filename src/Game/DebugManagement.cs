/*
 * Holds debug switches that other classes read through nested classes named after them. With
 * enableDebug false, every flag is false: those written as false && enableDebug also need their
 * own literal flipped, while IsDebugWarEnd follows enableDebug alone.
 */
namespace Game
{
    public class DebugManagement
    {
        // 以下の共通設定
        static bool enableDebug = false;
        
        public class AppDataWorld
        {
            public static readonly bool UseDebugField = false && enableDebug;
        }

        public class UIWorldMap
        {
            public static readonly bool IsDebugAllField = false && enableDebug;
            public static readonly bool IsDebugClickWin = false && enableDebug;
        }

        public class StoryManagement
        {
            public static readonly bool IsDebugSkipMessage = false && enableDebug;
        }
        
        public class AppDataStory
        {
            /// <summary>
            /// Story resource that AppDataStory.Load uses as its last fallback; this path is not
            /// gated by enableDebug.
            /// </summary>
            public static readonly string PathDebug = "Json/Story/story_debug";
        }
        
        public class MenuManagement
        {
            public static readonly bool IsDebugWarEnd = enableDebug;
        }

        public class Holder
        {
            public static readonly bool IsDebugLevelMax = false && enableDebug;

        }
    }
}
