using UnityEngine;

/// <summary>
/// The page dots under the guitar carousel: one dot per page, made from the dot prefab.
/// </summary>
public class PageViewIndicator : MonoBehaviour
{
    public GameObject pageDotPrefab = null;

    public void initializeWithNbPages(int nbPages)
    {
        for (int i = 0; i < nbPages; i++)
        {
            Instantiate(pageDotPrefab, transform);
        }
    }
}
