// The portal's JSON actions. ajax.send calls one as an AJAX request with the session's cookies and
// hands its answer to done. ajax.poll loads the list at the element's data-url now and again every
// data-polling seconds, and fills the element's table body with a row of cells(item) for each item
// (text or nodes) whenever the list changed since the sync identifier of the last answer. A button
// with data-command posts its name and value, with the fields of its form, to that action, shows
// the answer in #monitor-status and loads the list again.
var ajax = {
    send: function (url, body, done) {
        fetch(url, { method: body ? 'POST' : 'GET', body: body, credentials: 'same-origin', headers: { 'X-Requested-With': 'XMLHttpRequest' } })
            .then(function (response) { return response.json(); })
            .then(done);
    },
    poll: function (element, cells) {
        var sync = '', timer;
        ajax.reload = function () {
            clearTimeout(timer);
            ajax.send(element.getAttribute('data-url') + '?lastSyncIdentifier=' + encodeURIComponent(sync), null, function (result) {
                var items = result.data;
                if (!result.success) {
                    document.getElementById('monitor-status').textContent = items;
                } else if (items.SyncIdentifier !== undefined) {
                    sync = items.SyncIdentifier;
                    items = items.Items;
                }
                if (result.success && items) {
                    var body = element.querySelector('tbody');
                    body.innerHTML = '';
                    items.forEach(function (item) {
                        var row = body.insertRow();
                        cells(item).forEach(function (cell) {
                            row.insertCell().append(cell == null ? '' : cell);
                        });
                    });
                }
                timer = setTimeout(ajax.reload, element.getAttribute('data-polling') * 1000);
            });
        };
        ajax.reload();
    }
};
document.addEventListener('click', function (e) {
    var button = e.target, url = button.getAttribute('data-command');
    if (!url) {
        return;
    }
    var body = new URLSearchParams(button.form ? new FormData(button.form) : undefined);
    if (button.name) {
        body.append(button.name, button.value);
    }
    ajax.send(url, body, function (result) {
        document.getElementById('monitor-status').textContent = result.success ? 'OK' : result.data;
        ajax.reload();
    });
});
