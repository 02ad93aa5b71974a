// Queued faxes page: each fax of the outgoing queue, with a box to select it for deletion.
(function () {
    var form = document.getElementById('queue');
    if (!form) {
        return;
    }
    ajax.poll(form, function (fax) {
        var box = document.createElement('input');
        box.type = 'checkbox';
        box.name = 'faxIds';
        box.value = fax.Id;
        return [box, formatDateTime(fax.Time), fax.User, fax.Recipients.join(', '), fax.Subject];
    });
})();
