// A form of class "ajax-form" posts its fields to its action as an AJAX request; forms are found
// when submitted, so those of partial pages work too. A confirmPassword field must repeat the
// password first. On success the form's .message shows its own data-done text, or else the page
// goes to the form's data-next address, or reloads; otherwise .message shows why it failed.
document.addEventListener('submit', function (e) {
    var form = e.target;
    if (!form.classList.contains('ajax-form')) {
        return;
    }
    e.preventDefault();
    var message = form.querySelector('.message');
    var password = form.newPassword || form.password;
    if (form.confirmPassword && form.confirmPassword.value !== password.value) {
        message.textContent = 'ConfirmPasswordNotMatch';
        return;
    }
    ajax.send(form.action, new URLSearchParams(new FormData(form)), function (result) {
        if (!result.success) {
            message.textContent = result.data || message.getAttribute('data-failed');
        } else if (message.hasAttribute('data-done')) {
            message.textContent = message.getAttribute('data-done');
        } else if (form.hasAttribute('data-next')) {
            window.location.href = form.getAttribute('data-next');
        } else {
            window.location.reload();
        }
    });
});
