// Stand-in for the hall's avatar download (AsyncImageDownload): not the real thing. Nothing is downloaded; the image stays blank.
using UnityEngine;
using UnityEngine.UI;

public class AsyncImageDownload : MonoBehaviour
{
    public void SetAsyncImage(string url, Image image)
    {
    }
}
