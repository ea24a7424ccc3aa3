// Stand-in for AjaxControlToolkit's AutoCompleteExtender (the toolkit is not served by NuGet here).
// It holds only what the grade master and its script service use. In the browser it calls the
// script service's method as the user types, lists the answers under the text box, and on a click
// puts the chosen text into the box and calls the page's OnClientItemSelected function with
// (sender, eventArgs), where eventArgs.get_text() and eventArgs.get_value() give the choice.
using System.Web.Script.Serialization;
using System.Web.UI;

namespace AjaxControlToolkit
{
    public class AutoCompleteExtender : Control
    {
        private const string Script = @"
function AutoCompleteExtender_attach(id, path, method, minimumPrefixLength, count, onItemSelected) {
  var box = document.getElementById(id);
  if (!box || box.completionList) return;
  var list = document.createElement('ul');
  list.style.cssText = 'display:none;position:absolute;z-index:100;margin:0;padding:0;list-style:none;background:#fff;border:1px solid #888;cursor:pointer';
  box.parentNode.insertBefore(list, box.nextSibling);
  box.completionList = list;
  box.setAttribute('autocomplete', 'off');
  function choose(text, value) {
    box.value = text;
    list.style.display = 'none';
    var handler = window[onItemSelected];
    if (handler) handler(box, { get_text: function () { return text; }, get_value: function () { return value; } });
  }
  function show(items) {
    list.innerHTML = '';
    for (var i = 0; i < items.length; i++) {
      var pair;
      try { pair = JSON.parse(items[i]); } catch (e) { pair = null; }
      if (!pair || pair.First === undefined) pair = { First: items[i], Second: items[i] };
      var item = document.createElement('li');
      item.textContent = pair.First;
      item.style.padding = '2px 6px';
      item.onmousedown = (function (text, value) {
        return function (e) { e.preventDefault(); choose(text, value); };
      })(pair.First, pair.Second);
      list.appendChild(item);
    }
    list.style.display = items.length ? 'block' : 'none';
  }
  box.addEventListener('keyup', function () {
    var prefix = box.value;
    if (prefix.length < minimumPrefixLength) { list.style.display = 'none'; return; }
    var request = new XMLHttpRequest();
    request.open('POST', path + '/' + method, true);
    request.setRequestHeader('Content-Type', 'application/json; charset=utf-8');
    request.onreadystatechange = function () {
      if (request.readyState == 4 && request.status == 200 && box.value == prefix)
        show(JSON.parse(request.responseText).d || []);
    };
    request.send(JSON.stringify({ prefixText: prefix, count: count }));
  });
  box.addEventListener('blur', function () { list.style.display = 'none'; });
}";

        public string TargetControlID { get; set; }
        public string ServicePath { get; set; }
        public string ServiceMethod { get; set; }
        public int MinimumPrefixLength { get; set; } = 1;
        public int CompletionSetCount { get; set; } = 10;
        public string OnClientItemSelected { get; set; }

        /// <summary>An answer of the script service that carries a value beside its text.</summary>
        public static string CreateAutoCompleteItem(string text, string value)
        {
            return new JavaScriptSerializer().Serialize(new { First = text, Second = value });
        }

        protected override void OnPreRender(System.EventArgs e)
        {
            base.OnPreRender(e);
            Control target = NamingContainer.FindControl(TargetControlID);
            ScriptManager.RegisterClientScriptBlock(this, typeof(AutoCompleteExtender), "AutoCompleteExtender", Script, true);
            ScriptManager.RegisterStartupScript(this, typeof(AutoCompleteExtender), ClientID, string.Format(
                "AutoCompleteExtender_attach('{0}', '{1}', '{2}', {3}, {4}, '{5}');",
                target.ClientID, ResolveClientUrl(ServicePath), ServiceMethod, MinimumPrefixLength, CompletionSetCount, OnClientItemSelected), true);
        }
    }
}
