// The dashboard's client side: loads each widget from its content page, and lets the user
// collapse, set up and remove widgets. The layout goes into the WODR cookie that HomePage.aspx.cs
// reads, and a widget's settings into the "<title> Settings" cookie that CookieParser reads.
var psWidgetTitles = ['Power Save', 'Overall Savings', 'Savings Trend', 'Hourly Power Savings',
    'Top Energy Savers', 'Bottom Energy Savers'];

// The banner widget (index 0) shows no head, so it has no title in the page.
function psWidgetTitle(widget) {
    var title = widget.querySelector('.widgetTitle');
    return title ? title.textContent : psWidgetTitles[0];
}

function psSetCookie(name, value) {
    document.cookie = name + '=' + encodeURIComponent(value) + '; path=/; max-age=31536000';
}

function psLoadContent(content) {
    var request = new XMLHttpRequest();
    request.open('GET', content.getAttribute('contentpageurl'));
    request.onload = function () { content.innerHTML = request.responseText; };
    request.send();
}

// Three column entries "cN:digits", each digit the index of a widget left in that column.
function psSaveLayout() {
    var columns = Array.prototype.map.call(document.querySelectorAll('td.column'), function (column, i) {
        var indexes = Array.prototype.map.call(column.querySelectorAll('.widget'), function (widget) {
            return psWidgetTitles.indexOf(psWidgetTitle(widget));
        });
        return 'c' + (i + 1) + ':' + indexes.join('');
    });
    psSetCookie('WODR', columns.join('&'));
}

// The type is 0 for full operation, 1 for comparison; the period is a DaysFrom value.
function psShowSettings(widget, content) {
    var form = document.createElement('div');
    form.innerHTML = '<select><option value="0">Full operation</option><option value="1">Comparison</option></select>'
        + '<select><option value="0">Last day</option><option value="1">Forever</option>'
        + '<option value="2">Last week</option><option value="3" selected="selected">Last month</option>'
        + '<option value="4">Last three months</option><option value="5">Last year</option></select>'
        + '<input type="button" value="Save" />';
    form.querySelector('input').onclick = function () {
        var choices = form.querySelectorAll('select');
        psSetCookie(psWidgetTitle(widget) + ' Settings', 'type:' + choices[0].value + '&period:' + choices[1].value);
        widget.removeChild(form);
        psLoadContent(content);
    };
    widget.insertBefore(form, content);
}

document.addEventListener('DOMContentLoaded', function () {
    Array.prototype.forEach.call(document.querySelectorAll('.widget'), function (widget) {
        var content = widget.querySelector('[id$="WidgetContent"]');
        var links = { collapse: function () {
                content.style.display = content.style.display === 'none' ? '' : 'none';
            }, settings: function () {
                psShowSettings(widget, content);
            }, remove: function () {
                widget.parentNode.removeChild(widget);
                psSaveLayout();
            } };
        Object.keys(links).forEach(function (name) {
            var link = widget.querySelector('a.' + name);
            if (link) {
                link.onclick = function () { links[name](); return false; };
            }
        });
        if (content.getAttribute('contentpageurl')) {
            psLoadContent(content);
        }
    });
});
