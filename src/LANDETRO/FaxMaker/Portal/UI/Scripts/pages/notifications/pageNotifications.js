// Notifications page: the fax server's event log; an entry's number opens that entry.
(function () {
    var table = document.getElementById('notifications');
    if (!table) {
        return;
    }
    ajax.poll(table, function (entry) {
        var link = document.createElement('a');
        link.href = '#';
        link.textContent = entry.Index;
        return [link, formatDateTime(entry.Time), entry.Message];
    });
    table.addEventListener('click', function (e) {
        if (e.target.tagName !== 'A') {
            return;
        }
        e.preventDefault();
        ajax.send(table.getAttribute('data-entry-url') + '?notificationId=' + e.target.textContent, null, function (result) {
            var entry = result.success && result.data[0];
            document.getElementById('notification').textContent = entry ? entry.Index + ' ' + formatDateTime(entry.Time) + ' ' + entry.Source + ': ' + entry.Message : result.data;
        });
    });
})();
