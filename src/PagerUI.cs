/*
 * Drives a column of page markers: the current marker is 70 tall and fully opaque, the rest 35
 * tall at half alpha. Init marks page 0 as current and shows only as many markers as there are
 * pages; SetPage shrinks the previous marker and grows the new one.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// Class responsible for showing up the correct pagers based on the current page of the scroll rect.
/// </summary>
public class PagerUI : UnitBehaviour {

    private readonly Vector2 defaultPage = new Vector2(8, 35);
    private readonly Vector2 activePage = new Vector2(8, 70);

    [SerializeField] private LayoutElement[] _pages;
    [SerializeField] private Image[] _pagesImages;

    private int _lastPage;

    public void Init(int pages)
    {
        _lastPage = 0;

        _pages[0].gameObject.SetActive(true);
        _pages[0].preferredHeight = activePage.y;
        _pagesImages[0].DOFade(1f, 0.5f);

        for (int i = 1; i < _pages.Length; i++)
        {
            // With pages = 3 and five markers, markers 1 and 2 show and 3 and 4 are hidden.
            _pages[i].gameObject.SetActive(i < pages);

            _pages[i].preferredHeight = defaultPage.y;
            _pagesImages[i].DOFade(0.5f, 0.2f);
        }
    }

    public void SetPage(int currentPage)
    {
        // A repeated page is a no-op; any other index must lie within the marker arrays.
        if (currentPage == _lastPage)
            return;

        _pages[_lastPage].DOPreferredSize(defaultPage, 0.3f).SetEase(Ease.InBack);
        _pagesImages[_lastPage].DOFade(0.5f, 0.3f);

        _pages[currentPage].DOPreferredSize(activePage, 0.5f).SetEase(Ease.OutBack);
        _pagesImages[currentPage].DOFade(1f, 0.5f);

        _lastPage = currentPage;
    }
}
