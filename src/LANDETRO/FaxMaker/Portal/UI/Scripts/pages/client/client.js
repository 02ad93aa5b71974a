// Send pages (Client/Index, Client/SmsClient): posts the message to SendFax or SendSms and shows the answer.
(function ()
{
    var form = document.getElementById('sendForm');
    var result = document.getElementById('sendResult');
    var errors = JSON.parse(form.getAttribute('data-errors'));
    var isFax = form.getAttribute('data-fax') === 'true';

    // "Name <number>, 123" gives [{ FaxNumber: "number" }, { FaxNumber: "123" }].
    function faxRecipients(to)
    {
        return to.split(',').filter(function (r) { return r.trim(); }).map(function (r)
        {
            var number = /<(.*)>/.exec(r);
            return { FaxNumber: (number ? number[1] : r).trim() };
        });
    }

    document.getElementById('addRecipients').onclick = function ()
    {
        var to = form.elements.To;
        to.value = to.value.split(',').concat(addressBook.checkedRecipients())
            .map(function (r) { return r.trim(); }).filter(function (r) { return r; }).join(', ');
    };

    form.onsubmit = function (e)
    {
        e.preventDefault();
        var data = new FormData(form);
        if (isFax)
        {
            var recipients = faxRecipients(form.elements.To.value);
            data.set('To', recipients.length ? JSON.stringify(recipients) : '');
            var token = form.getAttribute('data-token');
            data.set('FileOrder', (token ? [token] : []).concat(fUpload.append(data)).join(','));
        }
        result.textContent = '...';
        ajax.send(form.action, data, function (answer)
        {
            result.textContent = answer.success ? form.getAttribute('data-sent') : (errors[answer.data.Error] || answer.data.Error || answer.data);
            if (answer.success && token)
            {
                form.removeAttribute('data-token');
                document.getElementById('uploadedDocument').textContent = '';
            }
        });
    };
})();
