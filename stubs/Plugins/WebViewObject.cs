// Stands in for the web-view plug-in: it keeps the page, margins, visibility and scripts it is
// given and shows nothing.
using System;
using System.Collections.Generic;
using UnityEngine;

public class WebViewObject : MonoBehaviour
{
	public Action<string> callback { get; private set; }
	public string bundleName { get; private set; }
	public string url { get; private set; }
	public int[] margins { get; private set; } = new int[4];
	public bool visible { get; private set; }
	public bool scrollable { get; private set; }
	public List<string> scripts { get; } = new List<string>();
	// Pages moved down minus pages moved up.
	public int page { get; private set; }

	public void WebViewBundleNameSet(string name) => bundleName = name;

	public void Init(Action<string> cb) => callback = cb;

	public void LoadURL(string url)
	{
		this.url = url;
		page = 0;
	}

	public void SetMargins(int left, int top, int right, int bottom) => margins = new[] { left, top, right, bottom };

	public void SetVisibility(bool v) => visible = v;

	public void SetScrollable(bool v) => scrollable = v;

	public void EvaluateJS(string js) => scripts.Add(js);

	public void ViewPageUp() => page--;

	public void ViewPageDown() => page++;
}
