// Stand-in for TextMesh Pro (TMPro): text holders; links and their screen rects are set by the host with SetLinks.
using System.Linq;
using UnityEngine;

namespace TMPro
{
    public struct TMP_LinkInfo
    {
        internal string linkID;
        internal Rect screenRect;
        public string GetLinkID() => linkID;
    }

    public class TMP_TextInfo
    {
        public TMP_LinkInfo[] linkInfo = new TMP_LinkInfo[0];
        public int linkCount => linkInfo.Length;
    }

    public abstract class TMP_Text : UnityEngine.UI.MaskableGraphic
    {
        public virtual string text { get; set; } = "";
        public TMP_TextInfo textInfo { get; } = new TMP_TextInfo();
        public void SetLinks(params (string id, Rect screenRect)[] links) =>
            textInfo.linkInfo = links.Select(l => new TMP_LinkInfo { linkID = l.id, screenRect = l.screenRect }).ToArray();
    }

    public class TextMeshProUGUI : TMP_Text { }

    public static class TMP_TextUtilities
    {
        /// <summary>
        /// The camera is ignored and the first stored rect that contains the point wins; TextMesh
        /// Pro tests the link's characters.
        /// </summary>
        public static int FindIntersectingLink(TMP_Text text, Vector3 position, Camera camera)
        {
            var links = text.textInfo.linkInfo;
            for (int i = 0; i < links.Length; i++)
                if (links[i].screenRect.Contains(position)) return i;
            return -1;
        }
    }
}
