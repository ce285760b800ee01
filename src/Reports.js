// Builds the query string that ShowReport.aspx and Export.aspx read from the report choices of
// the master page.
function psControl(id) {
    return document.getElementById(id) || document.querySelector('[id$="' + id + '"]');
}

function psDate(id, time) {
    var parts = psControl(id).value.split('-');
    return (+parts[1]) + '/' + (+parts[2]) + '/' + parts[0] + ' ' + time;
}

function psReportUrl(page, crt) {
    var flags = ['psDetailed', 'psName', 'psIp', 'psMac'].map(function (id) {
        return psControl(id).checked ? '1' : '0';
    });
    var url = page + '?CRT=' + crt + '&RT=' + psControl('DropDownList1').value
        + '&DR=' + encodeURIComponent(psDate('psFrom', '12:0:0 AM') + ';' + psDate('psTo', '11:59:59 PM'))
        + '&ID=' + flags.join('');
    if (psControl('psTimeRange').checked) {
        var days = Array.prototype.map.call(document.getElementsByName('psDay'), function (day) {
            return day.checked ? '1' : '0';
        });
        url += '&TR=' + encodeURIComponent(psControl('dropdown_start').value + ';' + psControl('dropdown_End').value)
            + '&WD=' + days.join('');
    }
    return url;
}

function psOpenReport(crt) {
    window.location.href = psReportUrl('ShowReport.aspx', crt);
}

// Exports the report shown on this page with its own query string, or from the report choices
// on any other page (the consumption profiles unless the query string names a report).
function psExport() {
    var query = window.location.search;
    var shown = /ShowReport\.aspx$/i.test(window.location.pathname)
        && (/[?&]CRT=/.test(query) && /[?&]DR=/.test(query) || /[?&]HP=/.test(query));
    var crt = (/[?&]CRT=(\d)/.exec(query) || [null, '1'])[1];
    window.location.href = (shown ? 'Export.aspx' + query : psReportUrl('Export.aspx', crt))
        + '&FN=' + encodeURIComponent(psControl('MenuText').value)
        + '&FT=' + encodeURIComponent(psControl('DropDownList_Items').value);
}
