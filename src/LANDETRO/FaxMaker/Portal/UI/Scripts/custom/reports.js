// Reporting pages: the report counts, running and downloading reports, the archive export,
// deleting saved reports, and the report form (filters, save, send now, schedule).
(function () {
    var root = document.getElementById('reporting');
    if (!root) {
        return;
    }
    var base = root.getAttribute('data-base');
    var status = document.getElementById('report-status');

    function call(action, body) {
        return fetch(base + action, { method: body ? 'POST' : 'GET', body: body, credentials: 'same-origin', headers: { 'X-Requested-With': 'XMLHttpRequest' } })
            .then(function (response) { return response.json(); });
    }

    function answer(done) {
        return function (result) {
            if (result.success) {
                status.textContent = done ? '' : 'OK';
                if (done) {
                    done(result.data);
                }
            } else {
                status.textContent = result.data;
            }
        };
    }

    function download(data) {
        window.location.href = base + 'DownloadReport?displayFilename=' + encodeURIComponent(data.displayFilename) + '&filename=' + encodeURIComponent(data.filename);
    }

    if (root.querySelector('[data-count]')) {
        call('GetReportsCount').then(answer(function (counts) {
            [].forEach.call(root.querySelectorAll('[data-count]'), function (span) {
                span.textContent = '(' + counts[span.getAttribute('data-count')] + ')';
            });
        }));
    }

    root.addEventListener('click', function (e) {
        var target = e.target;
        if (target.hasAttribute('data-run')) {
            call(target.getAttribute('data-run'), new URLSearchParams({ reportId: target.getAttribute('data-id') })).then(answer(download));
        } else if (target.hasAttribute('data-delete')) {
            var body = new URLSearchParams();
            [].forEach.call(root.querySelectorAll('input[type=checkbox]:checked'), function (box) {
                body.append('reportIds', box.value);
            });
            call(target.getAttribute('data-delete'), body).then(answer(function () { window.location.reload(); }));
        }
    });

    var exportForm = document.getElementById('export');
    if (exportForm) {
        exportForm.addEventListener('submit', function (e) {
            e.preventDefault();
            call('GenerateCSV', new URLSearchParams(new FormData(exportForm))).then(answer(download));
        });
    }

    var form = document.getElementById('report');
    if (!form) {
        return;
    }
    var kind = form.getAttribute('data-kind');
    var key = document.getElementById('filter-key');
    var text = document.getElementById('filter-text');
    var list = document.getElementById('filter-list');

    function valueControl() {
        return form.querySelector('.filter-values[data-key="' + key.value + '"]') || text;
    }

    function showValueControl() {
        [].forEach.call(form.querySelectorAll('.filter-values'), function (select) { select.hidden = true; });
        text.hidden = true;
        valueControl().hidden = false;
    }

    function addFilter(filterKey, filterText, shownValue, value, id) {
        var item = document.createElement('li');
        item.setAttribute('data-key', filterKey);
        item.setAttribute('data-value', value);
        item.setAttribute('data-id', id || '');
        item.textContent = filterText + ': ' + shownValue + ' ';
        var remove = document.createElement('button');
        remove.type = 'button';
        remove.textContent = 'x';
        remove.addEventListener('click', function () { list.removeChild(item); });
        item.appendChild(remove);
        list.appendChild(item);
    }

    key.addEventListener('change', showValueControl);
    showValueControl();
    document.getElementById('filter-add').addEventListener('click', function () {
        var control = valueControl();
        if (key.value !== '-1') {
            addFilter(key.value, key.options[key.selectedIndex].text, control === text ? text.value : control.options[control.selectedIndex].text, control.value);
        }
    });

    if (kind !== 'default') {
        call((kind === 'custom' ? 'GetCustomReportFilters' : 'GetScheduledReportFilters') + '?reportId=' + form.getAttribute('data-id')).then(answer(function (filters) {
            filters.forEach(function (f) {
                addFilter(f.FilterKey, f.FilterText, f.FilterValue, f.FilterKeyValue === null ? f.FilterValue : f.FilterKeyValue, f.Id);
            });
        }));
    }

    form.addEventListener('click', function (e) {
        var action = e.target.getAttribute('data-action');
        if (!action) {
            return;
        }
        var body = new URLSearchParams(new FormData(form));
        if ((action === 'SaveCustomReport' && kind === 'custom') || (action === 'SaveScheduledReport' && kind === 'scheduled')) {
            body.append('Id', form.getAttribute('data-id'));
        }
        [].forEach.call(list.children, function (item, i) {
            body.append('SelectedFilters[' + i + '].Id', item.getAttribute('data-id'));
            body.append('SelectedFilters[' + i + '].FilterKey', item.getAttribute('data-key'));
            body.append('SelectedFilters[' + i + '].FilterValue', item.getAttribute('data-value'));
        });
        call(action, body).then(answer(action === 'GenerateReport' ? download : null));
    });
})();
